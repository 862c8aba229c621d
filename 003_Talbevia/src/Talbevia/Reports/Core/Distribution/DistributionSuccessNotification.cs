namespace Talbevia.Reports.Core.Distribution
{
    public class DistributionSuccessNotification : ScheduledDistributionRunStatusNotification
    {
        public DistributionSuccessNotification(string message)
            : base(ScheduledDistributionRunStatus.Success, message)
        {
        }
    }
}
