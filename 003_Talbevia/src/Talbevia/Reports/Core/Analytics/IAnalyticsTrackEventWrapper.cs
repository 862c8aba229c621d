using System.Collections.Generic;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// The one place a custom event leaves for the telemetry service.
    /// </summary>
    public interface IAnalyticsTrackEventWrapper
    {
        void Track(string eventName, IDictionary<string, string> eventData);
    }
}
