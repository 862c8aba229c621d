/*
 * Counts concurrent users of an OAuth connection and refreshes the principal when the first of
 * them enters. EnterAsync does its counting under the async semaphore, honoring the refresh
 * cancellation token, and returns a disposable that decrements the count when released. Callers
 * must dispose it, or a later caller can never again be the first and trigger a refresh.
 * Connections not using OAuth get a no-op disposable and touch no shared state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Core;
using Nito.Disposables;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.RestApi
{
    public class ConcurrentAcumaticaRequestScope : IConcurrentAcumaticaRequestScope
    {
        /// <summary>
        /// Number of callers between a successful EnterAsync and disposal of its result; it is
        /// changed only through Interlocked.
        /// </summary>
        private volatile int _consumersCount;

        public ConcurrentAcumaticaRequestScope(IAcumaticaConnection connection, IAuthorizationCodeFlowPrincipalManager principalManager, IRefreshCancellationManager cancellationManager, IAsyncSemaphoreLocker asyncSemaphoreLocker)
        {
            _connection = connection;
            _principalManager = principalManager;
            _cancellationManager = cancellationManager;
            _asyncSemaphoreLocker = asyncSemaphoreLocker;
        }

        public async Task<IDisposable> EnterAsync()
        {
            if (!_connection.UseOAuth)
            {
                return new DummyDisposable();
            }

            var wasConsumersCountIncremented = false;

            try
            {
                await _asyncSemaphoreLocker.LockAsync(() =>
                {
                    // Only the step from 0 to 1 refreshes. With two overlapping callers the count
                    // goes to 1, then 2, so only the first refreshes; after both dispose it is
                    // back at 0 and the next caller refreshes again.
                    var entered = Interlocked.Increment(ref _consumersCount) == 1;
                    wasConsumersCountIncremented = true;
                    if (entered)
                    {
                        _principalManager.RefreshPrincipalIfNeeded();
                    }

                    return Task.CompletedTask;
                }, _cancellationManager.Token);
            }
            catch
            {
                // If cancellation fires before the lambda runs, nothing was counted. If the
                // refresh throws, the increment is undone so that the next caller retries the
                // refresh.
                if (wasConsumersCountIncremented)
                {
                    Interlocked.Decrement(ref _consumersCount);
                }

                throw;
            }

            return new AnonymousDisposable(() =>
            {
                if (wasConsumersCountIncremented)
                {
                    Interlocked.Decrement(ref _consumersCount);
                }
            });
        }

        private readonly IAcumaticaConnection _connection;
        private readonly IAuthorizationCodeFlowPrincipalManager _principalManager;
        private readonly IRefreshCancellationManager _cancellationManager;
        private readonly IAsyncSemaphoreLocker _asyncSemaphoreLocker;
    }
}
