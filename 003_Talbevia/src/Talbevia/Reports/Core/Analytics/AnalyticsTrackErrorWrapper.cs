using System;

namespace Talbevia.Reports.Core.Analytics
{
    public class AnalyticsTrackErrorWrapper : IAnalyticsTrackErrorWrapper
    {
        private readonly ITelemetry _telemetry;

        public AnalyticsTrackErrorWrapper(ITelemetry telemetry)
        {
            _telemetry = telemetry;
        }

        public void TrackError(Exception exception)
        {
            _telemetry.Instance.TrackException(exception);
        }
    }
}
