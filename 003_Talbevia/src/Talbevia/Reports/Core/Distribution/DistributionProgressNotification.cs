namespace Talbevia.Reports.Core.Distribution
{
    public class DistributionProgressNotification : ScheduledDistributionRunStatusNotification
    {
        public DistributionProgressNotification(string message)
            : base(ScheduledDistributionRunStatus.Progress, message)
        {
        }
    }
}
