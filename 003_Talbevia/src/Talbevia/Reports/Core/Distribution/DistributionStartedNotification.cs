namespace Talbevia.Reports.Core.Distribution
{
    public class DistributionStartedNotification : ScheduledDistributionRunStatusNotification
    {
        public DistributionStartedNotification()
            : base(ScheduledDistributionRunStatus.Started, "Distribution has started")
        {
        }
    }
}
