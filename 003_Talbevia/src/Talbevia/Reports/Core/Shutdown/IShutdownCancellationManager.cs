using System.Threading;

namespace Talbevia.Reports.Core.Shutdown
{
    public interface IShutdownCancellationManager
    {
        /// <summary>
        /// Cancelled when the host application begins shutting down.
        /// </summary>
        CancellationToken Token { get; }

        /// <summary>
        /// Signals shutdown: cancels Token and marks the process as shutting down.
        /// </summary>
        void Cancel();
    }
}
