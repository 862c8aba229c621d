using System.Reactive.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Concurrency;

/// <summary>
/// Schedules work on the main thread without waiting for macro context.
/// </summary>
public interface IUnsafeMainThreadDispatcherScheduler : IScheduler
{
}
