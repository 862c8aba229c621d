using System.Collections.Generic;

namespace Talbevia.Reports.Core.Analytics
{
    public interface IAnalyticsCustomEventTrackingServiceCore
    {
        /// <summary>
        /// Sends one event; the public properties and fields of eventData become its fields.
        /// </summary>
        void Track(string eventName, object eventData);

        /// <summary>
        /// Sends one event per dictionary, all under eventName.
        /// </summary>
        void Track(string eventName, IEnumerable<IDictionary<string, string>> eventDataItems);
    }
}
