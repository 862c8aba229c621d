using System.Collections.Generic;

namespace Talbevia.Reports.Core.Analytics
{
    public class AnalyticsTrackEventWrapper : IAnalyticsTrackEventWrapper
    {
        private readonly ITelemetry _telemetry;

        public AnalyticsTrackEventWrapper(ITelemetry telemetry)
        {
            _telemetry = telemetry;
        }

        public void Track(string eventName, IDictionary<string, string> eventData)
        {
            _telemetry.Instance.TrackEvent(eventName, eventData);
        }
    }
}
