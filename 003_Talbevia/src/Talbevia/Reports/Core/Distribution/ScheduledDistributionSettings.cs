using Talbevia.Reports.Core.EnvironmentVariables;

namespace Talbevia.Reports.Core.Distribution
{
    /// <summary>
    /// Every property reads its one variable at the time it is asked for, and nothing else.
    /// </summary>
    public class ScheduledDistributionSettings : IScheduledDistributionSettings
    {
        private const string DistributionListVariable = "TALBEVIA_DISTRIBUTION_LIST";
        private const string SilentVariable = "TALBEVIA_SILENT";
        private const string VisibleVariable = "TALBEVIA_VISIBLE";
        private const string WorkbookPasswordVariable = "TALBEVIA_WORKBOOK_PASSWORD";
        private const string FileVariable = "TALBEVIA_FILE";
        private const string LogFileVariable = "TALBEVIA_LOG_FILE";
        private const string XllVariable = "TALBEVIA_XLL";

        private readonly ITalbeviaEnvironmentVariableManager _environmentVariableManager;

        public ScheduledDistributionSettings(ITalbeviaEnvironmentVariableManager environmentVariableManager)
        {
            _environmentVariableManager = environmentVariableManager;
        }

        public string DistributionListName => _environmentVariableManager.Find(DistributionListVariable);

        public bool IsDistributionScheduledForRun => !string.IsNullOrEmpty(DistributionListName);

        /// <summary>
        /// The inverse of TALBEVIA_SILENT; alerts are shown unless silence is asked for.
        /// </summary>
        public bool ShouldDisplayAlerts => !(_environmentVariableManager.FindBool(SilentVariable) ?? false);

        /// <summary>
        /// Windows stay hidden unless TALBEVIA_VISIBLE asks for them.
        /// </summary>
        public bool ShouldDisplayExcelWindows => _environmentVariableManager.FindBool(VisibleVariable) ?? false;

        public string WorkbookPassword => _environmentVariableManager.Find(WorkbookPasswordVariable);

        public string File => _environmentVariableManager.Find(FileVariable);

        public string LogFile => _environmentVariableManager.Find(LogFileVariable);

        public string Xll => _environmentVariableManager.Find(XllVariable);
    }
}
