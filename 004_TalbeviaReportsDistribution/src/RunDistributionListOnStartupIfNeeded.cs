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
            // Excel objects are only read after switching to the macro context.
            await _switchToMacroContext.YieldAsync();
            var application = _getExcelApplication.Get();
            var workbook = application.ActiveWorkbook;
            // The active sheet name is captured before any copies are made, so it names the sheet
            // to reactivate at the end.
            var sourceWorksheetName = workbook.ActiveSheet.Name;
            // Saved so the finally block restores the user's interactive setting whatever happens.
            var initialInterface = application.Interactive;
            try
            {
                // Distribution waits for a running calculation to finish first, showing a progress
                // message while waiting.
                if (_isCalculationInProgress.Value)
                {
                    await _startLongRunningProcess.RunAsync(async reportProgress =>
                    {
                        reportProgress.Report(Core.Properties.Resources.AwaitingCalculationToFinish);
                        await _ensureCalculationFinished.EnsureAsync(RtdRefreshBehavior.Loose, CancellationToken.None);
                    });
                }

                // The workbook stays unprotected and progress is forwarded only for the span of
                // the run; both scopes close before the catch blocks.
                using (_unprotectWorkbookAndWorksheetsScopeFactory.Create(workbook))
                using (_distributionProgressForwarderFactory())
                {
                    // The start notice is sent before any template work, so the scheduler always
                    // gets a finish notice after it through the inner finally.
                    await _scheduledDistributionRunStatusNotifier.NotifyAsync(new DistributionStartedNotification());

                    try
                    {
                        await _distributionTemplateManager.PreprocessTemplateAsync();

                        var distributionList = _distributionSettings.DistributionList;

                        Excel.Worksheet instanciatedSourceWorksheet = null;
                        // If the original sheet still exists, its single instance is reactivated.
                        if (_findWorksheet.Get(workbook, sourceWorksheetName) != null)
                        {
                            // Single throws when there is not exactly one instance.
                            instanciatedSourceWorksheet = workbook.FindInstanciatedWorksheets(sourceWorksheetName).Single().Worksheet;
                            workbook.ActivateWorksheet(sourceWorksheetName);
                        }
                        else
                        {
                            // Otherwise the first distribution item with an instance of the source
                            // sheet is activated.
                            foreach (var item in distributionList)
                            {
                                instanciatedSourceWorksheet = workbook.FindInstanciatedWorksheets(sourceWorksheetName, item.Parameters).Single().Worksheet;
                                if (instanciatedSourceWorksheet != null)
                                {
                                    workbook.ActivateWorksheet(sourceWorksheetName, item.Parameters);
                                    break;
                                }
                            }
                        }

                        // switch to macro context before exiting
                        await _switchToMacroContext.YieldAsync();
                    }
                    finally
                    {
                        // Sent on success and failure alike, before the exception reaches the
                        // catch blocks.
                        await _scheduledDistributionRunStatusNotifier.NotifyAsync(new DistributionFinishedNotification());
                    }
                }
            }
            catch (ScheduledDistributionException e)
            {
                // Without a user at the keyboard the error is rethrown to the caller instead of
                // shown in a message box.
                if (!application.UserControl)
                    throw;

                // Scheduled distribution errors also send their analytics data before being shown.
                _trackScheduledDistributionParameters.TrackError(e.AnalyticsData);
                _messageBoxErrorHandler.Handle(e, Core.Properties.Resources.ScheduledDistributionRunError);
            }
            catch (Exception e)
            {
                if (!application.UserControl)
                    throw;

                _messageBoxErrorHandler.Handle(e, Core.Properties.Resources.ScheduledDistributionRunError);
            }
            finally
            {
                // The macro context is entered again because the awaits above may have left it
                // before Interactive is set.
                await _switchToMacroContext.YieldAsync();
                application.Interactive = initialInterface;
            }
        }
    }
}
