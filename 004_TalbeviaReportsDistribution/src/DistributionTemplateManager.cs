/*
 * Runs distribution lists kept on Excel worksheets. It can add a new list sheet with a blank
 * template, check the active sheet's list, or run a list for all rows or only the selected rows. A
 * run first checks the template. It then hands DistributeTemplateAsync to the long-running process
 * runner, which unprotects the workbook, turns off auto-save, deletes old attachments, reads the
 * rows, refreshes the workbook if the header asks for it, and gives each row to the line
 * processor. ThrowErrors turns any check failures into one exception. Workbook objects are touched
 * only after a yield into the macro context, while progress text is reported after switching to a
 * background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Licensing;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ProgressReporting;
using Talbevia.Reports.ExcelInterop.Refresh;
using Talbevia.Reports.ExcelInterop.Templates;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;

namespace Talbevia.Reports.Distribution
{
    public partial class DistributionTemplateManager : IDistributionTemplateManager
    {
        private readonly IGetSelectedRowIndices _getSelectedRowIndices;
        private readonly IStartLongRunningProcess _startLongRunningProcess;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDistributionTemplateLineProcessor _distributionTemplateLineProcessor;
        private readonly IScheduledDistributionSettings _scheduledDistributionSettings;
        private readonly ISwitchToBackgroundThread _switchToBackgroundThread;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IRefreshCancellationManager _cancellationManager;
        private readonly IHandleProcessCorruptedState _handleProcessCorruptedState;
        private readonly IEnsureAdvancedFeaturesAvailableForWorkbookConnections _ensureAdvancedFeaturesAvailableForWorkbookConnections;
        /// <summary>
        /// Builds a template for a worksheet and an optional set of row indices; the whole-sheet
        /// entry points and new-sheet creation pass null for the rows.
        /// </summary>
        private readonly Func<Worksheet, IReadOnlyCollection<int>, IDistributionTemplate> _distributionTemplateFactory;
        private readonly Func<IDisableBackgroundOperationsScope> _disableBackgroundOperationsScopeFactory;
        private readonly Func<IGentleProgressResetScope> _gentleProgressResetScopeFactory;
        /// <summary>
        /// Called with an item label and a total count, which the run fills with "DistributionList"
        /// and the number of detail rows.
        /// </summary>
        private readonly Func<string, int, IAnalyticsMultipleItemProcessingScope> _analyticsMultipleItemProcessingScopeFactory;
        private readonly IInvalidateRibbon _invalidateRibbon;
        private readonly IExcelScopeFactory<IDisabledExcelAutoSaveScope, object> _disabledExcelAutoSaveScopeFactory;
        /// <summary>
        /// Created with the workbook and a password, and disposed asynchronously so protection
        /// comes back only when the scope ends.
        /// </summary>
        private readonly IExcelScopeFactory<IUnprotectWorkbookAndWorksheetsScope, object, string> _unprotectAllWorksheetsScopeFactory;
        private readonly IExcelScopeFactory<INoExcelAlertsWhenScheduledDistributionScope> _noExcelAlertsWhenScheduledDistributionScopeFactory;
        private readonly Func<Workbook, IAttachmentsCleanupScope> _attachmentsCleanupScopeFactory;

        public DistributionTemplateManager(IAddWorksheet addWorksheet, IGetActiveSheet getActiveSheet, IGetActiveWorkbook getActiveWorkbook, IGetSelectedRowIndices getSelectedRowIndices, IStartLongRunningProcess startLongRunningProcess, IMessageBoxService messageBoxService, IDistributionTemplateLineProcessor distributionTemplateLineProcessor, IScheduledDistributionSettings scheduledDistributionSettings, ISwitchToBackgroundThread switchToBackgroundThread, ISwitchToMacroContext switchToMacroContext, IRefreshCancellationManager cancellationManager, IHandleProcessCorruptedState handleProcessCorruptedState, IEnsureAdvancedFeaturesAvailableForWorkbookConnections ensureAdvancedFeaturesAvailableForWorkbookConnections, Func<Worksheet, IReadOnlyCollection<int>, IDistributionTemplate> distributionTemplateFactory, Func<IDisableBackgroundOperationsScope> disableBackgroundOperationsScopeFactory, Func<IGentleProgressResetScope> gentleProgressResetScopeFactory, Func<string, int, IAnalyticsMultipleItemProcessingScope> analyticsMultipleItemProcessingScopeFactory, IInvalidateRibbon invalidateRibbon, IExcelScopeFactory<IDisabledExcelAutoSaveScope, object> disabledExcelAutoSaveScopeFactory, IExcelScopeFactory<IUnprotectWorkbookAndWorksheetsScope, object, string> unprotectAllWorksheetsScopeFactory, IExcelScopeFactory<INoExcelAlertsWhenScheduledDistributionScope> noExcelAlertsWhenScheduledDistributionScopeFactory, Func<Workbook, IAttachmentsCleanupScope> attachmentsCleanupScopeFactory, IDistributionReportCalculationEventInterceptor interceptor)
        {
            _addWorksheet = addWorksheet;
            _getActiveSheet = getActiveSheet;
            _getActiveWorkbook = getActiveWorkbook;
            _getSelectedRowIndices = getSelectedRowIndices;
            _startLongRunningProcess = startLongRunningProcess;
            _messageBoxService = messageBoxService;
            _distributionTemplateLineProcessor = distributionTemplateLineProcessor;
            _scheduledDistributionSettings = scheduledDistributionSettings;
            _switchToBackgroundThread = switchToBackgroundThread;
            _switchToMacroContext = switchToMacroContext;
            _cancellationManager = cancellationManager;
            _handleProcessCorruptedState = handleProcessCorruptedState;
            _ensureAdvancedFeaturesAvailableForWorkbookConnections = ensureAdvancedFeaturesAvailableForWorkbookConnections;
            _distributionTemplateFactory = distributionTemplateFactory;
            _disableBackgroundOperationsScopeFactory = disableBackgroundOperationsScopeFactory;
            _gentleProgressResetScopeFactory = gentleProgressResetScopeFactory;
            _analyticsMultipleItemProcessingScopeFactory = analyticsMultipleItemProcessingScopeFactory;
            _invalidateRibbon = invalidateRibbon;
            _disabledExcelAutoSaveScopeFactory = disabledExcelAutoSaveScopeFactory;
            _unprotectAllWorksheetsScopeFactory = unprotectAllWorksheetsScopeFactory;
            _noExcelAlertsWhenScheduledDistributionScopeFactory = noExcelAlertsWhenScheduledDistributionScopeFactory;
            _attachmentsCleanupScopeFactory = attachmentsCleanupScopeFactory;
            _interceptor = interceptor;
        }


        /// <summary>
        /// Shared by all three run entry points. If the check finds any errors, ThrowErrors throws,
        /// so no row is distributed and the ribbon is not refreshed.
        /// </summary>
        private async Task RunDistributionListAsync(Worksheet worksheet, IReadOnlyCollection<int> selectedRows = null)
        {
            // The scope lives until this method returns, so it covers the check, the run, the save
            // and the success message.
            await using var noAlertsScope = await _noExcelAlertsWhenScheduledDistributionScopeFactory.CreateAsync();

            // Called here without a token because the check runs before any progress or
            // cancellation exists; the run repeats it with the token.
            await _ensureAdvancedFeaturesAvailableForWorkbookConnections.EnsureForAllConnectionsAsync();

            var template = _distributionTemplateFactory(worksheet, selectedRows);
            var errors = await template.ValidateTemplateAsync(selectedRows);

            if (errors.Any())
            {
                ThrowErrors(errors);
                return;
            }

            // The returned flag decides whether the workbook is saved and the success message
            // shown.
            var completed = await _startLongRunningProcess.ExecuteAsync(
                progress => DistributeTemplateAsync(progress, selectedRows, template), false
            );

            // Returns to the macro context before the workbook and message box are used after the
            // background runner.
            await _switchToMacroContext.YieldAsync();

            if (completed)
            {
                var workbook = (Workbook)worksheet.Parent;
                if (template.ShouldRefreshWorkbook)
                {
                    // The save only happens when the template asks for a refresh, and it goes
                    // through RunSilent.
                    _handleProcessCorruptedState.RunSilent(() => workbook.Save());
                }

                _messageBoxService.ShowOrScheduleInfo(Core.Properties.Resources.DistributionCompleted, Core.Properties.Resources.DistributionSuccesful);
            }

            // Runs whether or not the run completed, so the ribbon state catches up in both cases.
            _invalidateRibbon.InvalidateRibbon();
        }

        /// <summary>
        /// Runs inside the long-running process. The scopes below are disposed in reverse order:
        /// attachment cleanup, then auto-save, then protection, then the two using scopes declared
        /// first.
        /// </summary>
        async Task DistributeTemplateAsync(IReportProgress progress, IReadOnlyCollection<int> selectedRows, IDistributionTemplate template)
        {
            await _ensureAdvancedFeaturesAvailableForWorkbookConnections.EnsureForAllConnectionsAsync(progress.CancellationToken);
            // Passes a cancel request from the progress UI on to the refresh cancellation manager,
            // so an ongoing workbook refresh can stop too.
            progress.CancellationToken.Register(() => _cancellationManager.Cancel());

            // Declared before the nested scopes, so it and the next scope are disposed last, after
            // protection has been restored.
            using var gentleProgressReset = _gentleProgressResetScopeFactory(); // throttle progress updates for speed
            using var disableBackgroundOperations = _disableBackgroundOperationsScopeFactory();

            await _switchToMacroContext.YieldAsync();

            var workbook = (Workbook)template.Worksheet.Parent;
            // The password comes from the scheduled distribution settings, so scheduled and manual
            // runs unprotect the same way.
            var unprotectionScope = await _unprotectAllWorksheetsScopeFactory.CreateAsync(workbook, _scheduledDistributionSettings.WorkbookPassword);
            await using (unprotectionScope) // Protection needs to be restored *after* the save has been done, so Dispose it last
            {
                var disablingScope = await _disabledExcelAutoSaveScopeFactory.CreateAsync(workbook);
                await using (disablingScope) // Save needs to happen *before* the protection is restored
                {
                    var cleanupScope = _attachmentsCleanupScopeFactory(workbook); // attachments need to be cleaned up *before* the save has been done
                    await using (cleanupScope)
                    {
                        // Runs before any row is processed, so attachments from earlier runs do
                        // not mix with new ones.
                        await cleanupScope.DeleteAllAttachmentsAsync();

                        await _switchToMacroContext.YieldAsync();
                        // A null row set reads the whole list; otherwise only the given rows are
                        // read.
                        var templateData = selectedRows == null ? template.ReadData(null) : template.ReadData(selectedRows);

                        // Counts every detail row, including page-break rows, since each row marks
                        // itself processed below.
                        using var multipleProgressReporting = _analyticsMultipleItemProcessingScopeFactory("DistributionList", templateData.Detail.Count);

                        // The flag is compared with true, so a null value means no refresh.
                        if (templateData.Header.ShouldRefreshWorkbook == true)
                        {
                            progress.Report(Core.Properties.Resources.RefreshingWorkbook);
                            await _interceptor.RefreshWorkbook(workbook.Name, progress.CancellationToken);
                        }

                        // A 1-based counter for the message, so the third of 10 rows reports index
                        // 3 with a total of 10.
                        var index = 0;
                        foreach (var item in templateData.Detail)
                        {
                            index++;
                            await _switchToBackgroundThread.SwitchAsync();
                            // The label uses the file name unless it is blank or whitespace, in
                            // which case the email subject is used.
                            progress.Report(Core.Properties.Resources.DistributionProcessingFile.Format(string.IsNullOrWhiteSpace(item.FileName) ? item.EmailSubject : item.FileName, index, templateData.Detail.Count));
                            await _switchToMacroContext.YieldAsync();

                            // A row with a null or empty Format is a page break. It is still
                            // counted as processed so the count reaches the total.
                            if (string.IsNullOrEmpty(item.Format))
                            {
                                multipleProgressReporting.IndicateSingleItemProcessed();
                                continue; // It's a hard pagebreak, skip
                            }

                            // Rows are processed in list order on the macro context, with the
                            // run's token so a cancel can stop a row partway.
                            await _distributionTemplateLineProcessor.ProcessAsync(workbook, templateData.Header, item, progress.CancellationToken);
                            multipleProgressReporting.IndicateSingleItemProcessed();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the active sheet, limited to the selected rows, without distributing anything.
        /// The success message is reached only when there are no errors, because ThrowErrors always
        /// throws.
        /// </summary>
        public async Task ValidateCurrentWorksheetAsync()
        {
            var selectedRows = _getSelectedRowIndices.SelectedRowIndices;
            var template = _distributionTemplateFactory(_getActiveSheet.GetActiveSheet(), selectedRows);
            var errors = await template.ValidateTemplateAsync(selectedRows);

            if (errors.Any())
            {
                ThrowErrors(errors);
            }

            _messageBoxService.ShowOrScheduleInfo(Core.Properties.Resources.DistributionListTitle, Core.Properties.Resources.DistributionValidationSuccesful);
        }

        private static void ThrowErrors(IReadOnlyCollection<TemplateValidationError> errors)
        {
            // Distinct removes only errors that compare equal, so two different errors with the
            // same text both appear, one per line.
            var message = errors.Distinct().Select(x => x.Message).JoinBy(Environment.NewLine);

            // If any error concerns the template schema, a recommendation follows after a blank
            // line.
            if (errors.Any(x => x.IsTemplateSchemaRelated))
            {
                message += Environment.NewLine + Environment.NewLine + Core.Properties.Resources.DistributionListErrorsCreatingNewDistributionListRecommended;
            }

            throw new DistributionListValidationException(message);
        }

        /// <summary>
        /// Adds a new sheet named with the list title and writes an empty template onto it, with no
        /// rows selected.
        /// </summary>
        public async Task CreateNewDistributionWorksheetAsync()
        {
            await _ensureAdvancedFeaturesAvailableForWorkbookConnections.EnsureForAllConnectionsAsync();

            await _switchToMacroContext.YieldAsync();

            // A workbook with a protected structure cannot take a new sheet, so this is checked on
            // the macro context before anything is added.
            if (_getActiveWorkbook.GetActiveWorkbook().ProtectStructure)
            {
                throw new DistributionCannotCreateListInProtectedWorkbookException();
            }

            var worksheet = _addWorksheet.Add(Core.Properties.Resources.DistributionListTitle);
            await _distributionTemplateFactory(worksheet, null).WriteTemplateAsync();
        }

        /// <summary>
        /// Runs every row of the active sheet.
        /// </summary>
        public Task DistributeAllOnCurrentWorksheetAsync() => RunDistributionListAsync(_getActiveSheet.GetActiveSheet());
        /// <summary>
        /// Runs only the selected rows of the active sheet; the same indices are used for the check
        /// and for reading the data.
        /// </summary>
        public Task DistributeSelectedRowsOnCurrentWorksheetAsync() => RunDistributionListAsync(_getActiveSheet.GetActiveSheet(), _getSelectedRowIndices.SelectedRowIndices);
        /// <summary>
        /// Runs every row of a given worksheet, which need not be the active one.
        /// </summary>
        public Task ProcessAllOnWorksheetAsync(Worksheet worksheet) => RunDistributionListAsync(worksheet);


        private void OnCancel()
        {
            _cancellationManager.Cancel();
        }
    }
}
