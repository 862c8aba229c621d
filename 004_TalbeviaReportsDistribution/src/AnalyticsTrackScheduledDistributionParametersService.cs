/*
 * Reports the settings of a scheduled distribution run as one analytics custom event named
 * ScheduledDistribution, passing them to the core tracking service given at construction.
 */
namespace Talbevia.Reports.Distribution
{
    public class AnalyticsTrackScheduledDistributionParametersService : IAnalyticsTrackScheduledDistributionParametersService
    {
        private readonly Core.Analytics.IAnalyticsCustomEventTrackingServiceCore _analyticsCustomEventTrackingServiceCore;

        public AnalyticsTrackScheduledDistributionParametersService(Core.Analytics.IAnalyticsCustomEventTrackingServiceCore analyticsCustomEventTrackingServiceCore)
        {
            _analyticsCustomEventTrackingServiceCore = analyticsCustomEventTrackingServiceCore;
        }

        public void Track(Core.Distribution.IScheduledDistributionSettings settings)
        {
            // The property names of the anonymous payload become the tracked field names.
            // ShouldDisplayAlerts is inverted, so the event records IsSilentMode, which is true
            // when alerts are hidden.
            _analyticsCustomEventTrackingServiceCore.Track(
                "ScheduledDistribution",
                new
                {
                    settings.File,
                    settings.LogFile,
                    settings.Xll,
                    settings.DistributionListName,
                    IsSilentMode = !settings.ShouldDisplayAlerts,
                    settings.ShouldDisplayExcelWindows
                });
        }
    }
}
