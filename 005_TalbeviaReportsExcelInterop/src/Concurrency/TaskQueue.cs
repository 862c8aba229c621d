/*
 * Serialises asynchronous work. A semaphore with one slot lets a single worker run at a time, and
 * later Enqueue calls wait asynchronously for that worker to finish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    //https://devblogs.microsoft.com/pfxteam/building-async-coordination-primitives-part-6-asynclock/
    public sealed class TaskQueue: IDisposable
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public async Task<TResult> Enqueue<TResult>(Func<Task<TResult>> worker)
        {
            await _semaphore.WaitAsync();
            try
            {
                return await worker();
            }
            finally
            {
                // Released in finally so a throwing worker still frees the slot. A worker that
                // enqueues onto this queue and awaits that call would never get the slot.
                _semaphore.Release();
            }
        }

        public async Task Enqueue(Func<Task> worker)
        {
            await _semaphore.WaitAsync();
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
