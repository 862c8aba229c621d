using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.ResourceManagement
{
    /// <summary>
    /// Base for resources released asynchronously. OnDisposeAsync runs once only, however many
    /// times and from however many threads DisposeAsync or Dispose is called.
    /// </summary>
    public abstract class ManagedAsyncDisposableBase : IManagedDisposable
    {
        private int _isDisposed;

        /// <summary>
        /// True from the first call to DisposeAsync or Dispose on, even while OnDisposeAsync still
        /// runs.
        /// </summary>
        public bool IsDisposed => Volatile.Read(ref _isDisposed) != 0;

        public async ValueTask DisposeAsync()
        {
            if (Interlocked.Exchange(ref _isDisposed, 1) != 0)
                return;

            await OnDisposeAsync();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Blocks until OnDisposeAsync completes. Prefer await using: if OnDisposeAsync needs to
        /// get back onto the calling thread, blocking that thread here never finishes.
        /// </summary>
        public void Dispose()
        {
            DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        protected abstract Task OnDisposeAsync();
    }
}
