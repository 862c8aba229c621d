namespace Talbevia.Reports.Core.Distribution
{
    /// <summary>
    /// One status notice of a scheduled distribution run, sent to the scheduler.
    /// </summary>
    public abstract class ScheduledDistributionRunStatusNotification
    {
        protected ScheduledDistributionRunStatusNotification(ScheduledDistributionRunStatus status, string message)
        {
            Status = status;
            Message = message;
        }

        public ScheduledDistributionRunStatus Status { get; }
        public string Message { get; }
    }
}
