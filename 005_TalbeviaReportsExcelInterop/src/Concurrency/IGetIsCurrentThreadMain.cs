/*
 * Read-only flag that callers query to learn whether they are on the main thread.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IGetIsCurrentThreadMain
{
    bool IsCurrentThreadMain { get; }
}
