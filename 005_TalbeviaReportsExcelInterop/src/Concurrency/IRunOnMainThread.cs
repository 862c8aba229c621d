namespace Talbevia.Reports.ExcelInterop.Concurrency;

/// <summary>
/// Queues work to the main thread, waiting while a save is in progress.
/// </summary>
public interface IRunOnMainThread : IBeginInvoke
{
}
