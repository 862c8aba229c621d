using System.Reactive.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Concurrency;

/// <summary>
/// Rx default scheduler (thread pool and timers), injected so tests can replace it.
/// </summary>
public interface IDefaultScheduler : IScheduler
{
}
