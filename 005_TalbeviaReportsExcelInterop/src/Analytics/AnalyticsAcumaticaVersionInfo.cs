/*
 * Holds an Acumatica version string that is sent as the payload of a tracked analytics event.
 */
namespace Talbevia.Reports.ExcelInterop.Analytics
{
    public class AnalyticsAcumaticaVersionInfo
    {
        public string Version { get; set; }
    }
}
