namespace Talbevia.Reports.Core.Distribution
{
    /// <summary>
    /// Settings of a scheduled (unattended) distribution run, handed to Excel by the scheduler
    /// through environment variables.
    /// </summary>
    public interface IScheduledDistributionSettings
    {
        /// <summary>
        /// Null when no distribution is scheduled.
        /// </summary>
        string DistributionListName { get; }
        bool IsDistributionScheduledForRun { get; }
        bool ShouldDisplayAlerts { get; }
        bool ShouldDisplayExcelWindows { get; }
        /// <summary>
        /// Null when no password is given.
        /// </summary>
        string WorkbookPassword { get; }
        string File { get; }
        /// <summary>
        /// The file that receives the run status notifications; null when none is given.
        /// </summary>
        string LogFile { get; }
        string Xll { get; }
    }
}
