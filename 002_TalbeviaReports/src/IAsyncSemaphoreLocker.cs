/*
 * Runs a synchronous or asynchronous worker under an async lock; one overload also accepts a
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.Concurrency
{
    public interface IAsyncSemaphoreLocker : IDisposable
    {
        Task LockAsync(Action worker);
        Task LockAsync(Func<Task> worker);
        Task LockAsync(Func<Task> worker, CancellationToken cancellationToken);
    }
}
