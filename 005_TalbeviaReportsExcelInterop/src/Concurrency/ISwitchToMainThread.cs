/*
 * YieldAsync takes no parameters and returns an IAwaiter that callers await directly.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface ISwitchToMainThread
{
    IAwaiter YieldAsync();
}
