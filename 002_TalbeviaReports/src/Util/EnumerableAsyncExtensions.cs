using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Util
{
    public static class EnumerableAsyncExtensions
    {
        /// <summary>
        /// Runs the body for every element, at most maxDegreeOfParallelism at a time. The bodies
        /// start on the caller's context; the first failure or cancellation is rethrown once all
        /// have ended.
        /// </summary>
        public static async Task ForEachAsync<TElement>(this IEnumerable<TElement> sequence, int maxDegreeOfParallelism, Func<TElement, Task> body)
        {
            using (var semaphore = new SemaphoreSlim(maxDegreeOfParallelism))
            {
                var tasks = sequence.Select(async element =>
                {
                    await semaphore.WaitAsync();
                    try
                    {
                        await body(element);
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }).ToArray();

                await Task.WhenAll(tasks);
            }
        }
    }
}
