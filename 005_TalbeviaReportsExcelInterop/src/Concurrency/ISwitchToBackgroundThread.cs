/*
 * SwitchAsync returns an IAwaiter, so callers can await its result directly to change threads.
 */
namespace Talbevia.Reports.ExcelInterop.Concurrency;

public interface ISwitchToBackgroundThread
{
    IAwaiter SwitchAsync();
}
