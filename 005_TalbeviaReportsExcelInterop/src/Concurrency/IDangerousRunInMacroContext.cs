namespace Talbevia.Reports.ExcelInterop.Concurrency;

/// <summary>
/// Queues work to the macro context with no save-in-progress guard.
/// </summary>
public interface IDangerousRunInMacroContext : IBeginInvoke
{
}
