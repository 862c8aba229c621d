/*
 * Reports an Acumatica version as an AcumaticaVersion analytics event by wrapping its text in an
 * AnalyticsAcumaticaVersionInfo and passing it to the custom event tracking core.
 */
using System;
using Talbevia.Reports.Core.Analytics;

namespace Talbevia.Reports.ExcelInterop.Analytics
{
    public class AnalyticsTrackAcumaticaVersionService: IAnalyticsTrackAcumaticaVersion
    {
        public const string EventName = "AcumaticaVersion";
        private readonly IAnalyticsCustomEventTrackingServiceCore _analyticsCustomEventTrackingServiceCore;

        public AnalyticsTrackAcumaticaVersionService(IAnalyticsCustomEventTrackingServiceCore analyticsCustomEventTrackingServiceCore) {
            _analyticsCustomEventTrackingServiceCore = analyticsCustomEventTrackingServiceCore;
        }

        public void Track(Version version) {
            // ToString gives the dotted form: for example, new Version(23, 1) yields "23.1". A
            // null version throws at this point.
            _analyticsCustomEventTrackingServiceCore.Track(EventName, new AnalyticsAcumaticaVersionInfo{
                Version = version.ToString()
            });
        }
    }
}
