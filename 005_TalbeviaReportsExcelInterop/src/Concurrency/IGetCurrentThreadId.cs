/*
 * Read-only int property named for the calling thread's identifier.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IGetCurrentThreadId
{
    int CurrentThreadId { get; }
}
