/*
 * Disposable scope whose Run takes a Task-returning worker but itself returns void.
 */
using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public interface IVbaExecutionScope : IDisposable
    {
        void Run(Func<Task> worker);
    }
}
