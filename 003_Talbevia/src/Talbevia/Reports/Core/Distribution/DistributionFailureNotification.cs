namespace Talbevia.Reports.Core.Distribution
{
    public class DistributionFailureNotification : ScheduledDistributionRunStatusNotification
    {
        public DistributionFailureNotification(string message)
            : base(ScheduledDistributionRunStatus.Failure, message)
        {
        }
    }
}
