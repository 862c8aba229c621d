/*
 * Accepts progress messages as plain text strings.
 */
namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
public interface IGentleProgressEventSource
{
void ReportProgress( string text );
}
}
