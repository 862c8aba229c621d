using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Core.Licensing;

namespace Talbevia.Reports.Core.Analytics.Upselling
{
    public class TrackUpsellingOpportunityService : ITrackUpsellingOpportunity
    {
        public const string EventName = "UpsellingOpportunity";

        private readonly IAnalyticsCustomEventTrackingServiceCore _analyticsCustomEventTrackingServiceCore;

        public TrackUpsellingOpportunityService(IAnalyticsCustomEventTrackingServiceCore analyticsCustomEventTrackingServiceCore)
        {
            _analyticsCustomEventTrackingServiceCore = analyticsCustomEventTrackingServiceCore;
        }

        public void TrackIfNeeded(Exception exception)
        {
            var notLicensed = FindNotLicensed(exception);
            if (notLicensed == null)
                return;

            _analyticsCustomEventTrackingServiceCore.Track(EventName, new
            {
                notLicensed.ModuleName,
                ConnectionUri = notLicensed.ConnectionUrl
            });
        }

        /// <summary>
        /// Looks through inner exceptions, including every inner exception of an aggregate.
        /// </summary>
        private static ModuleNotLicensedException FindNotLicensed(Exception exception)
        {
            var pending = new Stack<Exception>();
            if (exception != null)
                pending.Push(exception);

            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (current is ModuleNotLicensedException notLicensed)
                    return notLicensed;

                if (current is AggregateException aggregate)
                {
                    foreach (var inner in aggregate.InnerExceptions.Reverse())
                        pending.Push(inner);
                }
                else if (current.InnerException != null)
                {
                    pending.Push(current.InnerException);
                }
            }

            return null;
        }
    }
}
