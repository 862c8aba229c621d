using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.Concurrency
{
    /// <summary>
    /// Runs one worker at a time; later callers wait asynchronously for the semaphore. The lock is
    /// not reentrant: a worker that calls LockAsync on the same locker waits for itself forever.
    /// </summary>
    public class AsyncSemaphoreLocker : IAsyncSemaphoreLocker
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public Task LockAsync(Action worker)
        {
            return LockAsync(() =>
            {
                worker();
                return Task.CompletedTask;
            }, CancellationToken.None);
        }

        public Task LockAsync(Func<Task> worker)
        {
            return LockAsync(worker, CancellationToken.None);
        }

        /// <summary>
        /// The token only cancels the wait for the semaphore; a worker that has started runs to
        /// its end. The semaphore is released whether the worker succeeds or throws. The caller's
        /// context is kept, so a worker started from the main thread also runs there.
        /// </summary>
        public async Task LockAsync(Func<Task> worker, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);

            try
            {
                await worker();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public void Dispose()
        {
            _semaphore.Dispose();
        }
    }
}
