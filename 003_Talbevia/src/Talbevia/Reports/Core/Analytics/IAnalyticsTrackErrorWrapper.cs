using System;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// The one place an error leaves for the telemetry service.
    /// </summary>
    public interface IAnalyticsTrackErrorWrapper
    {
        void TrackError(Exception exception);
    }
}
