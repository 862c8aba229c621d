/*
 * Read-only int identifier of the main thread, for comparison with a current thread id.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IGetMainThreadId
{
    int MainThreadId { get; }
}
