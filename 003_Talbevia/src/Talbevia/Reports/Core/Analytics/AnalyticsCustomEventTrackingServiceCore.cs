using System.Collections.Generic;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.Core.Analytics
{
    /// <summary>
    /// Turns event payloads into field dictionaries and hands them on. Analytics must never break
    /// the feature being tracked, so sending goes through the production exception guard.
    /// </summary>
    public class AnalyticsCustomEventTrackingServiceCore : IAnalyticsCustomEventTrackingServiceCore
    {
        private readonly IAnalyticsTrackEventWrapper _trackEventWrapper;
        private readonly IPreventProductionException _preventProductionException;

        public AnalyticsCustomEventTrackingServiceCore(IAnalyticsTrackEventWrapper trackEventWrapper, IPreventProductionException preventProductionException)
        {
            _trackEventWrapper = trackEventWrapper;
            _preventProductionException = preventProductionException;
        }

        public void Track(string eventName, object eventData)
        {
            _preventProductionException.Wrap(() =>
            {
                _trackEventWrapper.Track(eventName, eventData.ToTelemetryDictionary());
            });
        }

        public void Track(string eventName, IEnumerable<IDictionary<string, string>> eventDataItems)
        {
            foreach (var eventData in eventDataItems)
            {
                // Each dictionary is its own event, so one failing send does not stop the others.
                _preventProductionException.Wrap(() =>
                {
                    _trackEventWrapper.Track(eventName, eventData);
                });
            }
        }
    }
}
