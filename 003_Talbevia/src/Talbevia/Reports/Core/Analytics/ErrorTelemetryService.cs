using System;
using Talbevia.Reports.Core.Analytics.Upselling;

namespace Talbevia.Reports.Core.Analytics
{
    public class ErrorTelemetryService : IErrorTelemetry
    {
        private readonly IAnalyticsTrackErrorWrapper _trackErrorWrapper;
        private readonly ITrackUpsellingOpportunity _trackUpsellingOpportunity;

        public ErrorTelemetryService(IAnalyticsTrackErrorWrapper trackErrorWrapper, ITrackUpsellingOpportunity trackUpsellingOpportunity)
        {
            _trackErrorWrapper = trackErrorWrapper;
            _trackUpsellingOpportunity = trackUpsellingOpportunity;
        }

        public void TrackErrorIfNeeded(Exception exception)
        {
            // A cancellation is the user's or the shutdown's doing, not a failure.
            if (exception == null || exception is OperationCanceledException)
                return;

            _trackErrorWrapper.TrackError(exception);
            // The upselling tracker decides itself whether the error is an opportunity.
            _trackUpsellingOpportunity.TrackIfNeeded(exception);
        }
    }
}
