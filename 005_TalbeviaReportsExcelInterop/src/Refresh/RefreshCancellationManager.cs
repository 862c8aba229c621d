/*
 * Gives a refresh its own cancellation token, which fires as soon as either this manager's Cancel
 * is called or the global shutdown token is cancelled. Disposing the manager cancels it as well.
 */
using System.Threading;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Shutdown;

namespace Talbevia.Reports.ExcelInterop.Refresh
{
    public class RefreshCancellationManager : ManagedDisposableBase, IRefreshCancellationManager
    {
        private readonly IShutdownCancellationManager _globalShutdownCancellationManager;
        private readonly CancellationTokenSource _combinedCancellationTokenSource;
        private readonly CancellationTokenSource _refreshCancellationTokenSource = new CancellationTokenSource();

        public RefreshCancellationManager(IShutdownCancellationManager globalShutdownCancellationManager)
        {
            _globalShutdownCancellationManager = globalShutdownCancellationManager;
            // The linked source is built once from both tokens, so Token always reflects the same
            // pair. Cancelling the global shutdown source flows through without any call on this
            // class.
            _combinedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_refreshCancellationTokenSource.Token, _globalShutdownCancellationManager.Token);
        }

        public CancellationToken Token => _combinedCancellationTokenSource.Token;

        public void Cancel()
        {
            _refreshCancellationTokenSource.Cancel();
        }

        protected override void OnDispose() => Cancel();
    }
}
