using System.Reactive.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Concurrency;

/// <summary>
/// Schedules work on the main thread in macro context.
/// </summary>
public interface IMainThreadDispatcherScheduler : IScheduler
{
}
