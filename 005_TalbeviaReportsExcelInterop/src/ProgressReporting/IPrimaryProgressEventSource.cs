namespace Talbevia.Reports.ExcelInterop.ProgressReporting;

/// <summary>
/// First stage progress - reported by the batched and throttled queues with immediate or scheduled progress
/// never raised with an empty string, only during actual second stage progress reporting
/// </summary>
public interface IPrimaryProgressEventSource
{
    void ReportProgress(string text);
}
