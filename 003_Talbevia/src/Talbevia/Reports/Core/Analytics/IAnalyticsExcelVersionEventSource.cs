namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Marker for the service that sends the spreadsheet version event; resolving it sends the
    /// event.
    /// </summary>
    public interface IAnalyticsExcelVersionEventSource
    {
    }
}
