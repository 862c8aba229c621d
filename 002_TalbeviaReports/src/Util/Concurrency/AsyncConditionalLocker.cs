/*
 * Runs async work under a semaphore, either unconditionally or only while a predicate holds, and
 * disposes the semaphore locker when this object is disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Core.Concurrency
{
    public class AsyncConditionalLocker : ManagedDisposableBase, IAsyncConditionalLocker
    {
        public AsyncConditionalLocker(IAsyncSemaphoreLocker asyncSemaphoreLocker)
        {
            _asyncSemaphoreLocker = asyncSemaphoreLocker;
        }

        public Task LockUnconditionallyAsync(Func<Task> worker)
        {
            return _asyncSemaphoreLocker.LockAsync(worker);
        }

        public async Task LockAndExecuteIfAsync(Func<bool> predicate, Func<Task> worker, CancellationToken cancellationToken)
        {
            // Checked once without the lock so that a false predicate costs no wait, and again
            // inside because another holder may have changed the state while this caller waited.
            // The predicate must therefore be cheap and safe to call twice.
            if (!predicate())
            {
                return;
            }

            await _asyncSemaphoreLocker.LockAsync(async () =>
            { 
                if (!predicate())
                {
                    return;
                }

                await worker();
            }, cancellationToken);
        }

        public Task LockAndExecuteIfAsync(Func<bool> predicate, Func<Task> worker)
        {
            return LockAndExecuteIfAsync(predicate, worker, CancellationToken.None);
        }

        protected override void OnDispose()
        {
            _asyncSemaphoreLocker.Dispose();
        }
        
        private readonly IAsyncSemaphoreLocker _asyncSemaphoreLocker;
    }
}
