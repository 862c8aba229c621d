/*
 * Sends one ExcelVersion analytics event that carries the version returned by the Excel version
 * lookup, and does so as a side effect of being constructed.
 */
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.ExcelInterop.Versioning;

namespace Talbevia.Reports.ExcelInterop.Analytics
{
    public class AnalyticsExcelVersionEventSource: IAnalyticsExcelVersionEventSource
    {
        public const string EventName = "ExcelVersion";
        public const string Platform = "PC";

        private readonly IGetExcelVersion _getExcelVersion;
        private readonly IAnalyticsCustomEventTrackingServiceCore _analyticsCustomEventTrackingServiceCore;

        public AnalyticsExcelVersionEventSource(IGetExcelVersion getExcelVersion, IAnalyticsCustomEventTrackingServiceCore analyticsCustomEventTrackingServiceCore) {
            _getExcelVersion = getExcelVersion;
            _analyticsCustomEventTrackingServiceCore = analyticsCustomEventTrackingServiceCore;

            // Tracking runs inside the constructor, so each instance built sends the event once,
            // and both dependencies must already work when the container resolves this class.
            Track();
        }

        void Track() {
            _analyticsCustomEventTrackingServiceCore.Track(EventName, new AnalyticsExcelVersionInfo {
                Version = _getExcelVersion.GetVersion()
            });
        }
    }
}
