/*
 * Carries the Excel version string that is sent as the ExcelVersion event's payload.
 */
namespace Talbevia.Reports.ExcelInterop.Analytics
{
    public class AnalyticsExcelVersionInfo
    {
        public string Version { get; set; }
    }
}
