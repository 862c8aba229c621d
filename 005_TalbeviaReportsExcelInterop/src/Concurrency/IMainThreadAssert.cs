/*
 * A single void check, EnsureThreadIsMain, to call before work that is tied to the main thread.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface IMainThreadAssert
{
    void EnsureThreadIsMain();
}
