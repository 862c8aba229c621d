namespace Talbevia.Reports.ExcelInterop.Concurrency;

/// <summary>
/// Queues work to the main thread with no save-in-progress guard.
/// </summary>
public interface IDangerousRunOnMainThread : IBeginInvoke
{
}
