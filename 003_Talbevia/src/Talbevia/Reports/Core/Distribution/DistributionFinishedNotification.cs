namespace Talbevia.Reports.Core.Distribution
{
    public class DistributionFinishedNotification : ScheduledDistributionRunStatusNotification
    {
        public DistributionFinishedNotification()
            : base(ScheduledDistributionRunStatus.Finished, "Distribution has finished")
        {
        }
    }
}
