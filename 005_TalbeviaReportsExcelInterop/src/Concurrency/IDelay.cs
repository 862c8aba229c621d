/*
 * Awaitable delay by a TimeSpan; omitting the token passes CancellationToken.None, which can never
 * be cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public interface IDelay
    {
        Task DelayAsync(
            TimeSpan delay,
            CancellationToken token = default);
    }
}
