/*
 * Drives distribution lists held on Excel worksheets: creating a blank template sheet, validating
 * a sheet and running its rows. Every entry point wraps a worksheet through the template factory.
 * Runs first check the license of each loaded connection, then validate, and only then hand the
 * work to the long-running process runner. During a run, data is read in the Excel macro context,
 * and each detail line is passed to the line processor. Progress is reported from a background
 * thread between lines, and cancellation is forwarded to the shared cancellation manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Polly;
using Talbevia.Reports.Connection;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.ProgressReporting;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util.Concurrency;
using TalbeviaException = Talbevia.Reports.TalbeviaException;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Distribution
{
    public class DistributionTemplateManager : IDistributionTemplateManager
    {
        private readonly IAddWorksheetToActiveWorkbook _addWorksheetToActiveWorkbook;
        private readonly IGetActiveSheet _getActiveSheet;
        private readonly IGetSelectedRowIndices _getSelectedRowIndices;
        private readonly IStartLongRunningProcess _startLongRunningProcess;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IDistributionTemplateLineProcessor _distributionTemplateLineProcessor;
        private readonly ISwitchToBackgroundThread _switchToBackgroundThread;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IGetLoadedConnections _getLoadedConnections;
        private readonly ICancellationManager _cancellationManager;
        /// <summary>
        /// Turns a worksheet into a template object; validation, template writing and distribution
        /// all go through it, so each call wraps the sheet afresh.
        /// </summary>
        private readonly Func<Microsoft.Office.Interop.Excel.Worksheet, IDistributionTemplate> _distributionTemplateFactory;
        /// <summary>
        /// Each distribution run creates one scope from this factory and from the next one, and
        /// disposes both when the run ends.
        /// </summary>
        private readonly Func<IDisableBackgroundOperationsScope> _disableBackgroundOperationsScopeFactory;
        private readonly Func<IGentleProgressResetScope> _gentleProgressResetScopeFactory;

        public DistributionTemplateManager(
            IAddWorksheetToActiveWorkbook addWorksheetToActiveWorkbook,
            IGetActiveSheet getActiveSheet,
            IGetSelectedRowIndices getSelectedRowIndices,
            IStartLongRunningProcess startLongRunningProcess,
            IMessageBoxService messageBoxService,
            IDistributionTemplateLineProcessor distributionTemplateLineProcessor,
            ISwitchToBackgroundThread switchToBackgroundThread,
            ISwitchToMacroContext switchToMacroContext,
            IGetLoadedConnections getLoadedConnections,
            ICancellationManager cancellationManager,
            Func<Microsoft.Office.Interop.Excel.Worksheet, IDistributionTemplate> distributionTemplateFactory, Func<IDisableBackgroundOperationsScope> disableBackgroundOperationsScopeFactory, Func<IGentleProgressResetScope> gentleProgressResetScopeFactory)
        {
            _addWorksheetToActiveWorkbook = addWorksheetToActiveWorkbook;
            _getActiveSheet = getActiveSheet;
            _getSelectedRowIndices = getSelectedRowIndices;
            _startLongRunningProcess = startLongRunningProcess;
            _messageBoxService = messageBoxService;
            _distributionTemplateLineProcessor = distributionTemplateLineProcessor;
            _switchToBackgroundThread = switchToBackgroundThread;
            _switchToMacroContext = switchToMacroContext;
            _getLoadedConnections = getLoadedConnections;
            _cancellationManager = cancellationManager;
            _distributionTemplateFactory = distributionTemplateFactory;
            _disableBackgroundOperationsScopeFactory = disableBackgroundOperationsScopeFactory;
            _gentleProgressResetScopeFactory = gentleProgressResetScopeFactory;
        }

        /// <summary>
        /// A null selectedRows means every detail row of the sheet is distributed.
        /// </summary>
        private async Task RunDistributionListAsync(Microsoft.Office.Interop.Excel.Worksheet worksheet, IEnumerable<int> selectedRows = null)
        {
            // The license check happens before the template is built, so a restricted connection
            // stops the run without validating anything.
            foreach (var connection in _getLoadedConnections.GetLoadedConnections())
            {
                // If any loaded connection's licensed modules include the module code "XX", the
                // whole run is refused.
                if ((await Common.GetLicenseStatusForUrlAsync(connection.Url, useCache: true)).LicensedModules.Contains("XX"))
                {
                    throw new TalbeviaException(Resources.LicenseFeatureRestricted);
                }
            }

            var template = _distributionTemplateFactory(worksheet);

            var validationErrors = await template.ValidateTemplateAsync();

            if (validationErrors.Any())
            {
                // ThrowErrors always throws, so distribution starts only when validation returned
                // no errors.
                ThrowErrors(validationErrors);
            }
            else
            {
                // The completion message appears only when the long-running process returns true.
                if (await _startLongRunningProcess.ExecuteAsync(progress => DistributeTemplateAsync(progress, selectedRows, template)))
                {
                    _messageBoxService.ShowOrScheduleInfo(Resources.DistributionCompleted, Resources.DistributionSuccesful);
                }
            }
        }

        private async Task DistributeTemplateAsync(IReportProgress progress, IEnumerable<int> selectedRows, IDistributionTemplate template)
        {
            // Cancelling the progress token also cancels through the cancellation manager, which
            // other code can observe.
            progress.CancellationToken.Register(() => { _cancellationManager.Cancel(); });

            // The scopes are disposed in reverse order, so the background-operations scope ends
            // before the progress-reset scope.
            using (_gentleProgressResetScopeFactory())
            using (_disableBackgroundOperationsScopeFactory())
            {
                // Reading the worksheet and its parent workbook uses the Excel object model, so it
                // happens in the macro context.
                await _switchToMacroContext.YieldAsync();

                var workbook = (Microsoft.Office.Interop.Excel.Workbook) template.Worksheet.Parent;
                // With selected rows, only those rows are read; otherwise the whole detail section
                // is read.
                var data = selectedRows == null ? template.ReadData() : template.ReadData(selectedRows);

                int currentlyProcessedItemIndex = 0;

                foreach (var line in data.Detail)
                {
                    // The counter is 1-based, so with three lines the messages show 1 of 3, 2 of 3
                    // and 3 of 3.
                    var indexForMessage = ++currentlyProcessedItemIndex;

                    // Progress is reported off the macro context, then control returns to it
                    // before the line is processed.
                    await _switchToBackgroundThread.SwitchAsync();

                    // When the file name is blank or whitespace, the email subject names the item
                    // in the message.
                    progress.Report(string.Format(Resources.DistributionProcessingFile, string.IsNullOrWhiteSpace(line.FileName) ? line.EmailSubject : line.FileName, indexForMessage, data.Detail.Count));

                    await _switchToMacroContext.YieldAsync();

                    // Lines whose Format is null or empty are skipped but still counted in the
                    // progress numbering.
                    if (!string.IsNullOrEmpty(line.Format))
                    {
                        // The header and the token go with every line, so the processor can stop
                        // mid-run when cancellation is requested.
                        await _distributionTemplateLineProcessor.ProcessAsync(
                            workbook,
                            data.Header,
                            line,
                            progress.CancellationToken);
                    }
                }
            }
        }

        public async Task ValidateCurrentWorksheetAsync()
        {
            var currentWorksheet = _getActiveSheet.GetActiveSheet();

            var validationErrors = await _distributionTemplateFactory(currentWorksheet)
                .ValidateTemplateAsync();

            // Because ThrowErrors throws, the success message below is shown only for a template
            // with no errors.
            if (validationErrors.Any())
            {
                ThrowErrors(validationErrors);
            }

            _messageBoxService.ShowOrScheduleInfo(Resources.DistributionListTitle, Resources.DistributionValidationSuccesful);
        }

        private void ThrowErrors(IEnumerable<TemplateValidationError> errors)
        {
            // Duplicate messages are dropped before joining, so three errors where two share a
            // text give two lines.
            throw new TalbeviaException(string.Join(Environment.NewLine, errors.Select(e => e.Message).Distinct()))
            {
                Title = Resources.DistributionListErrors,
                ShouldOfferStackTraceDetails = false
            };
        }

        public async Task CreateNewDistributionWorksheetAsync()
        {
            var newWorksheet = _addWorksheetToActiveWorkbook.AddNewWorksheetToActiveWorkbook(Resources.DistributionListTitle);
            // The new sheet is titled with the distribution list title and then filled with an
            // empty template layout.
            await _distributionTemplateFactory(newWorksheet).WriteTemplateAsync();
        }

        public Task DistributeAllOnCurrentWorksheetAsync()
        {
            return RunDistributionListAsync(_getActiveSheet.GetActiveSheet());
        }

        public Task DistributeSelectedRowsOnCurrentWorksheetAsync()
        {
            // Only the rows currently selected on the active sheet are read and distributed.
            return RunDistributionListAsync(_getActiveSheet.GetActiveSheet(), _getSelectedRowIndices.SelectedRowIndices);
        }

        /// <summary>
        /// Runs a whole given worksheet, which need not be the active one.
        /// </summary>
        public Task ProcessAllOnWorksheetAsync(Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            return RunDistributionListAsync(worksheet);
        }
    }
}
