using System.Reactive.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Concurrency;

/// <summary>
/// Rx immediate scheduler, injected so tests can replace it.
/// </summary>
public interface IImmediateScheduler : IScheduler
{
}
