/*
 * Executes either a task factory or a plain action and returns an awaitable task in both cases.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Util.Concurrency
{
    public interface IAsyncExecutor
    {
        Task ExecuteAsync(Func<Task> taskFactory);
        Task ExecuteAsync(Action action);
    }
}
