using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.ResourceManagement
{
    /// <summary>
    /// Base for resources released synchronously. OnDispose runs once only, however many times and
    /// from however many threads Dispose or DisposeAsync is called.
    /// </summary>
    public abstract class ManagedDisposableBase : IManagedDisposable
    {
        private int _isDisposed;

        /// <summary>
        /// True from the first call to Dispose or DisposeAsync on, even while OnDispose still runs.
        /// </summary>
        public bool IsDisposed => Volatile.Read(ref _isDisposed) != 0;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _isDisposed, 1) != 0)
                return;

            OnDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes synchronously; an exception from OnDispose is returned in the faulted task.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            try
            {
                Dispose();
                return default;
            }
            catch (Exception exception)
            {
                return new ValueTask(Task.FromException(exception));
            }
        }

        /// <summary>
        /// Releases the resources of the derived class. Does nothing unless overridden.
        /// </summary>
        protected virtual void OnDispose()
        {
        }
    }
}
