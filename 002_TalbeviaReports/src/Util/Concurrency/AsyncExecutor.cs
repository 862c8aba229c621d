/*
 * Runs work on the thread pool through Task.Run; for a Func<Task> the returned task completes only
 * when the inner task does.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Talbevia.Reports.Util.Concurrency
{
    [ExcludeFromCodeCoverage]
    public class AsyncExecutor : IAsyncExecutor
    {
        public Task ExecuteAsync(Func<Task> taskFactory)
        {
            return Task.Run(taskFactory);
        }

        public Task ExecuteAsync(Action action)
        {
            return Task.Run(action);
        }
    }
}
