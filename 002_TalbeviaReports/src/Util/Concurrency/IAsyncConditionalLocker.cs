/*
 * Disposable async lock that either runs a worker when a predicate holds, optionally with a
 * cancellation token, or runs a worker unconditionally under the lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.Concurrency
{
    public interface IAsyncConditionalLocker : IDisposable
    {
        Task LockAndExecuteIfAsync(Func<bool> predicate, Func<Task> worker, CancellationToken token);
        Task LockAndExecuteIfAsync(Func<bool> predicate, Func<Task> worker);
        Task LockUnconditionallyAsync(Func<Task> worker);
    }
}
