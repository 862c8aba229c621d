using System.Threading;

namespace Talbevia.Reports.Core.Shutdown
{
    /// <summary>
    /// Both the side that signals shutdown and the side that reads it. The flag is process-wide
    /// (static), so code that runs without the container, or after it is lost, can still read it.
    /// </summary>
    public class ShutdownIndicator : IShutdownCancellationManager, IShutdownIndicator
    {
        private static volatile bool _isShuttingDown;
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();

        public static bool IsShuttingDown => _isShuttingDown;

        bool IShutdownIndicator.IsShuttingDown => IsShuttingDown;

        public CancellationToken Token => _tokenSource.Token;

        /// <summary>
        /// The flag is raised before the token is cancelled, so callbacks registered on the token
        /// already see IsShuttingDown as true. Calling it again does nothing more.
        /// </summary>
        public void Cancel()
        {
            _isShuttingDown = true;
            _tokenSource.Cancel();
        }
    }
}
