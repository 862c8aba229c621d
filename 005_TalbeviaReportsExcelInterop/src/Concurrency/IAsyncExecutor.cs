/*
 * Accepts work either as a Task-returning factory or as a plain Action, and both overloads return
 * a Task to await.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public interface IAsyncExecutor
    {
        Task ExecuteAsync(Func<Task> taskFactory);

        Task ExecuteAsync(Action action);
    }
}
