namespace Talbevia.Reports.ExcelInterop.ProgressReporting;

/// <summary>
/// Second stage progress - there may be some progress events reported here even when the PrimaryProgress 
/// did not see any values, in such case the text is an empty string
/// </summary>
public interface IGentleProgressEventSource
{
    void ReportProgress(string text);
}
