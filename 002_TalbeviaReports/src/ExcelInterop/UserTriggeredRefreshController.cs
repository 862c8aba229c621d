using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Runs the refreshes the user asks for: a newer request cancels the refresh still running,
    /// so only the latest one completes. A failure is shown to the user and later requests still
    /// run.
    /// </summary>
    public class UserTriggeredRefreshController : ManagedDisposableBase, IUserTriggeredRefreshController
    {
        private readonly Subject<CacheClearingBehavior> _refreshWanted = new Subject<CacheClearingBehavior>();
        private readonly IDisposable _subscription;

        public UserTriggeredRefreshController(IRefreshActiveWorkbookService refreshActiveWorkbookService, IMessageBoxErrorHandler messageBoxErrorHandler)
        {
            _subscription = _refreshWanted
                .ProcessLatest(
                    (cacheClearingBehavior, token) => refreshActiveWorkbookService.RefreshActiveWorkbookAsync(cacheClearingBehavior, token),
                    exception => messageBoxErrorHandler.HandleIfNeeded(exception))
                .Subscribe();
        }

        public void OnRefreshWanted(CacheClearingBehavior cacheClearingBehavior)
        {
            _refreshWanted.OnNext(cacheClearingBehavior);
        }

        protected override void OnDispose()
        {
            _subscription.Dispose();
            _refreshWanted.Dispose();
        }
    }
}
