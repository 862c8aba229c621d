namespace Talbevia.Reports.Core.Distribution
{
    public enum ScheduledDistributionRunStatus
    {
        Started,
        Progress,
        Success,
        Failure,
        Finished
    }
}
