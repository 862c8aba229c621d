/*
 * Runs a scheduled distribution list against the active workbook when the settings mark a run as
 * due. It records the settings for analytics, waits for Excel calculation to finish if one is
 * running, and unprotects the workbook with the configured password. It then forwards progress to
 * the run status notifier and processes the worksheet named in the settings. Started and finished
 * notifications surround the processing. Failures appear in a message box only when the user
 * controls Excel and propagate otherwise; Excel's Interactive flag is restored at the end.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Excel = Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ProgressReporting;

namespace Talbevia.Reports.Distribution
{
    public partial class RunDistributionListOnStartupIfNeeded : IRunDistributionListOnStartupIfNeeded
    {
        private readonly IIsCalculationInProgressObservable _isCalculationInProgress;
        private readonly IStartLongRunningProcess _startLongRunningProcess;
        private readonly IEnsureCalculationFinished _ensureCalculationFinished;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IDistributionTemplateManager _distributionTemplateManager;
        private readonly IScheduledDistributionSettings _distributionSettings;
        private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
        private readonly IExcelScopeFactory<IUnprotectWorkbookAndWorksheetsScope, object, string> _unprotectWorkbookAndWorksheetsScopeFactory;
        private readonly IAnalyticsTrackScheduledDistributionParametersService _trackScheduledDistributionParameters;
        private readonly IScheduledDistributionRunStatusNotifier _scheduledDistributionRunStatusNotifier;
        /// <summary>
        /// Called once per run, so the forwarder exists only inside the processing scope and relays
        /// progress only while the list is processed.
        /// </summary>
        private readonly Func<IDistributionProgressForwarder> _distributionProgressForwarderFactory;

        public RunDistributionListOnStartupIfNeeded(
            IGetExcelApplication getExcelApplication,
            IIsCalculationInProgressObservable isCalculationInProgress,
            IStartLongRunningProcess startLongRunningProcess,
            IEnsureCalculationFinished ensureCalculationFinished,
            ISwitchToMacroContext switchToMacroContext,
            IDistributionTemplateManager distributionTemplateManager,
            IScheduledDistributionSettings distributionSettings,
            IMessageBoxErrorHandler messageBoxErrorHandler,
            IExcelScopeFactory<IUnprotectWorkbookAndWorksheetsScope, object, string> unprotectWorkbookAndWorksheetsScopeFactory,
            IAnalyticsTrackScheduledDistributionParametersService trackScheduledDistributionParameters,
            IScheduledDistributionRunStatusNotifier scheduledDistributionRunStatusNotifier,
            Func<IDistributionProgressForwarder> distributionProgressForwarderFactory,
            IFindWorksheet findWorksheet)
        {
            _getExcelApplication = getExcelApplication;
            _isCalculationInProgress = isCalculationInProgress;
            _startLongRunningProcess = startLongRunningProcess;
            _ensureCalculationFinished = ensureCalculationFinished;
            _switchToMacroContext = switchToMacroContext;
            _distributionTemplateManager = distributionTemplateManager;
            _distributionSettings = distributionSettings;
            _messageBoxErrorHandler = messageBoxErrorHandler;
            _unprotectWorkbookAndWorksheetsScopeFactory = unprotectWorkbookAndWorksheetsScopeFactory;
            _trackScheduledDistributionParameters = trackScheduledDistributionParameters;
            _scheduledDistributionRunStatusNotifier = scheduledDistributionRunStatusNotifier;
            _distributionProgressForwarderFactory = distributionProgressForwarderFactory;
            _findWorksheet = findWorksheet;
        }

        public async Task RunAsync()
        {
            // Nothing is scheduled when no list name is given, so an ordinary start does nothing.
            if (!_distributionSettings.IsDistributionScheduledForRun)
                return;

            // These steps sit outside the try, so a failure here propagates without the
            // message-box handling below.
            _trackScheduledDistributionParameters.Track(_distributionSettings);
            // The Excel application and workbook are read only after moving into the macro
            // context.
            await _switchToMacroContext.YieldAsync();
            var application = _getExcelApplication.Application;
            var workbook = application.ActiveWorkbook;
            // Interactive is captured so the final block can restore it, whatever the processing
            // set it to.
            var initialInteractive = application.Interactive;
            try
            {
                // The wait is shown as a long-running process only when a calculation is already
                // running; RTD values are not refreshed, and the wait cannot be cancelled.
                if (_isCalculationInProgress.CurrentIsCalculationInProgress)
                {
                    await _startLongRunningProcess.ExecuteAsync(async reportProgress =>
                    {
                        reportProgress.Report(Core.Properties.Resources.AwaitingCalculationToFinish);
                        await _ensureCalculationFinished.EnsureAsync(RtdRefreshBehavior.DoNotRefresh, CancellationToken.None);
                    });
                }

                // The inner scope is disposed first, so forwarding stops before protection is
                // restored, and the finished notification is still sent inside both scopes.
                await using (await _unprotectWorkbookAndWorksheetsScopeFactory.CreateAsync(workbook, _distributionSettings.WorkbookPassword))
                using (_distributionProgressForwarderFactory())
                {
                    await _scheduledDistributionRunStatusNotifier.NotifyAsync(new DistributionStartedNotification());

                    try
                    {
                        // The list is the worksheet named by the settings; a missing one throws.
                        var worksheet = _findWorksheet.Find(workbook, _distributionSettings.DistributionListName) ?? throw new DistributionListNotFoundException(_distributionSettings.DistributionListName);
                        await _distributionTemplateManager.ProcessAllOnWorksheetAsync(worksheet);

                        // switch to macro context before exiting
                        await _switchToMacroContext.YieldAsync();
                    }
                    finally
                    {
                        // Sent in a finally, so listeners see a finish even when the list
                        // worksheet is missing or processing throws.
                        await _scheduledDistributionRunStatusNotifier.NotifyAsync(new DistributionFinishedNotification());
                    }
                }
            }
            catch (Exception e)
            {
                // UserControl is false when Excel was started by automation, and then the
                // exception is rethrown to the caller instead of being shown in a message box.
                if (!application.UserControl)
                    throw;

                _messageBoxErrorHandler.Handle(e, Core.Properties.Resources.ScheduledDistributionRunError);
            }
            finally
            {
                // Returns to the macro context before touching the Excel object again, as is done
                // after processing, and restores Interactive even after an error.
                await _switchToMacroContext.YieldAsync();
                application.Interactive = initialInteractive;
            }
        }
    }
}
