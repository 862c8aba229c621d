/*
 * Runs one distribution line against an open Excel workbook and produces its output. It picks a
 * target path and extension, turns blueprint selections into new worksheets and fills report
 * parameters. It may then recalculate, reapply filters and refresh pivot tables, rename the
 * blueprint worksheets, and export the chosen sheets to an Excel copy or a PDF. It can also email
 * the result. ProcessAsync drives the steps in a fixed order. The private helpers share the
 * injected services, and most of them call ReportProgressAsync, which lets the Excel thread
 * process other work between steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flurl;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.ProgressReporting;
using Talbevia.Reports.ExcelInterop.VbaCallbacks;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// Contains functionality to export report instances from the template worksheet
    /// to another format or location, with custom column awareness.
    /// </summary>
    public partial class DistributionTemplateLineProcessor : IDistributionTemplateLineProcessor
    {
        private readonly ISwitchToBackgroundThread _switchToBackgroundThread;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IDistributionEmailSender _distributionEmailSender;
        private readonly ISanitizeFilename _sanitizeFilename;
        private readonly IIsWebDavOrSharePointPath _isWebDavOrSharePointPath;
        private readonly IDistributionReportParameterizer _reportParameterizer;
        private readonly IParseWorksheetSelection _parseWorksheetSelection;
        private readonly IGetBlueprintSubstitutionValues _blueprintSubstitutionValuesExtractor;
        private readonly IInstantiateBlueprint _instantiateBlueprint;
        private readonly ISetBlueprintInstanceWorksheetName _setBlueprintInstanceWorksheetName;
        /// <summary>
        /// Read repeatedly during processing: when set, progress reporting stays on the current
        /// thread, calculation runs inside a synchronous scope, and the VBA refresh callbacks are
        /// skipped.
        /// </summary>
        private readonly IIsVbaExecutionContext _isVbaExecutionContext;
        /// <summary>
        /// Used in place of a real scope wherever a scope is conditional; it is cast to both
        /// IDisposable and IAsyncDisposable, so it must satisfy both.
        /// </summary>
        private readonly IDummyDisposable _dummyDisposable;
        private readonly IGentleProgressEventSource _gentleProgressEventSource;
        private readonly IDelay _delay;
        private readonly INotifyVbaRefreshComplete _notifyVbaRefreshComplete;
        private readonly IValidateFileExists _validateFileExists;
        private readonly IExcelScopeFactory<IManualExcelCalculationScope> _manualCalculationScopeFactory;
        private readonly IExcelScopeFactory<IDeleteCreatedWorksheetsScope, object> _deleteCreatedWorksheetsScopeFactory;
        private readonly IExcelScopeFactory<IRestoreActiveWorksheetScope, object> _restoreActiveWorksheetScopeFactory;
        /// <summary>
        /// Called once per ProcessAsync call; a target written into this directory lives only until
        /// that call returns.
        /// </summary>
        private readonly Func<ITemporaryDirectoryScope> _temporaryDirectoryScopeFactory;
        private readonly Func<ISynchronousFunctionCalculationScope> _synchronousCalculationScopeFactory;
        /// <summary>
        /// Creates a scope around a single email send for the given workbook and line, disposed as
        /// soon as the sender returns.
        /// </summary>
        private readonly Func<Microsoft.Office.Interop.Excel.Workbook, DistributionTemplateDetail, IDistributionEmailProcessingScope> _emailProcessingScopeFactory;
        private readonly Func<string, IAnalyticsOperationTrackingScope> _analyticsOperationTrackingScopeFactory;
        private readonly IExportWorkbookAndItsAttachmentsToPdf _exportWorkbookAndItsAttachmentsToPdf;

        /// <summary>
        /// Stores each dependency as given; none is checked for null here, so a missing one only
        /// fails when the step that uses it runs.
        /// </summary>
        public DistributionTemplateLineProcessor(
            ISwitchToBackgroundThread switchToBackgroundThread,
            ISwitchToMacroContext switchToMacroContext,
            IDistributionEmailSender distributionEmailSender,
            IAutoHideZeroRangesProcessor autoHideZeroRanges,
            ISanitizeFilename sanitizeFilename,
            IIsWebDavOrSharePointPath isWebDavOrSharePointPath,
            IDistributionReportParameterizer reportParameterizer,
            IParseWorksheetSelection parseWorksheetSelection,
            IGetBlueprintSubstitutionValues blueprintSubstitutionValuesExtractor,
            IInstantiateBlueprint instantiateBlueprint,
            ISetBlueprintInstanceWorksheetName setBlueprintInstanceWorksheetName,
            IIsVbaExecutionContext isVbaExecutionContext,
            IDummyDisposable dummyDisposable,
            IGentleProgressEventSource gentleProgressEventSource,
            ICopyWorkbook copyWorkbook,
            IReapplyAllFilters reapplyAllFilters,
            IRefreshAllPivotTables refreshAllPivotTables,
            IDelay delay,
            INotifyVbaRefreshComplete notifyVbaRefreshComplete,
            IValidateFileExists validateFileExists,
            IExcelScopeFactory<IManualExcelCalculationScope> manualCalculationScopeFactory,
            IExcelScopeFactory<IDeleteCreatedWorksheetsScope, object> deleteCreatedWorksheetsScopeFactory,
            IExcelScopeFactory<IRestoreActiveWorksheetScope, object> restoreActiveWorksheetScopeFactory,
            IDistributionReportCalculationEventInterceptor interceptor,
            Func<ITemporaryDirectoryScope> temporaryDirectoryScopeFactory,
            Func<ISynchronousFunctionCalculationScope> synchronousCalculationScopeFactory,
            Func<Microsoft.Office.Interop.Excel.Workbook, DistributionTemplateDetail, IDistributionEmailProcessingScope> emailProcessingScopeFactory,
            Func<string, IAnalyticsOperationTrackingScope> analyticsOperationTrackingScopeFactory,
            IExportWorkbookAndItsAttachmentsToPdf exportWorkbookAndItsAttachmentsToPdf)
        {
            _switchToBackgroundThread = switchToBackgroundThread;
            _switchToMacroContext = switchToMacroContext;
            _distributionEmailSender = distributionEmailSender;
            _autoHideZeroRanges = autoHideZeroRanges;
            _sanitizeFilename = sanitizeFilename;
            _isWebDavOrSharePointPath = isWebDavOrSharePointPath;
            _reportParameterizer = reportParameterizer;
            _parseWorksheetSelection = parseWorksheetSelection;
            _blueprintSubstitutionValuesExtractor = blueprintSubstitutionValuesExtractor;
            _instantiateBlueprint = instantiateBlueprint;
            _setBlueprintInstanceWorksheetName = setBlueprintInstanceWorksheetName;
            _isVbaExecutionContext = isVbaExecutionContext;
            _dummyDisposable = dummyDisposable;
            _gentleProgressEventSource = gentleProgressEventSource;
            _copyWorkbook = copyWorkbook;
            _reapplyAllFilters = reapplyAllFilters;
            _refreshAllPivotTables = refreshAllPivotTables;
            _delay = delay;
            _notifyVbaRefreshComplete = notifyVbaRefreshComplete;
            _validateFileExists = validateFileExists;
            _temporaryDirectoryScopeFactory = temporaryDirectoryScopeFactory;
            _synchronousCalculationScopeFactory = synchronousCalculationScopeFactory;
            _manualCalculationScopeFactory = manualCalculationScopeFactory;
            _deleteCreatedWorksheetsScopeFactory = deleteCreatedWorksheetsScopeFactory;
            _restoreActiveWorksheetScopeFactory = restoreActiveWorksheetScopeFactory;
            _interceptor = interceptor;
            _emailProcessingScopeFactory = emailProcessingScopeFactory;
            _analyticsOperationTrackingScopeFactory = analyticsOperationTrackingScopeFactory;
            _exportWorkbookAndItsAttachmentsToPdf = exportWorkbookAndItsAttachmentsToPdf;
        }

        /// <summary>
        /// Reports the step text and, outside a VBA-originated run, leaves the Excel thread for at
        /// least 100 ms before resuming there. Each progress step therefore adds that delay outside
        /// VBA runs.
        /// </summary>
        private async Task ReportProgressAsync(string text, CancellationToken token)
        {
            // Reported before any thread switch, so the text is published even on the early-return
            // path.
            _gentleProgressEventSource.ReportProgress(text);

            // When VBA-originated code is running, the method returns without switching threads or
            // delaying, so the caller continues on its current context.
            if (_isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere)
                return;

            await _switchToBackgroundThread.SwitchAsync();

            // Our Dispatcher background task processing sometimes stalls ridiculously long,
            // and although we've worked around this particular issue we'll keep the
            // yield and sleep calls in here to ensure we're not releasing control to the
            // Excel thread task queue too often 
            await _delay.DelayAsync(TimeSpan.FromMilliseconds(100), token);

            // Switch back to execute background work on the main Excel thread
            await _switchToMacroContext.YieldAsync();
        }

        /// <summary>
        /// Order matters: extension and path checks run before the workbook is modified. Parameters
        /// are then substituted and calculation is awaited. Blueprint sheets are renamed before the
        /// sheet list is built, export uses the final names, and email runs last while the
        /// temporary directory still exists.
        /// </summary>
        public async Task ProcessAsync(
            Microsoft.Office.Interop.Excel.Workbook workbook,
            DistributionTemplateHeader header,
            DistributionTemplateDetail item,
            CancellationToken cancellationToken)
        {
            // Disposed last of the using declarations, after the email has been sent, so a target
            // placed in this directory is still readable by the email step.
            using var temporaryDirectoryScope = _temporaryDirectoryScopeFactory();

            // Both stay empty when the format is None, so no file path is computed and export
            // writes nothing.
            var targetFilePath = string.Empty;
            var sanitizedFilename = string.Empty;
            // Captured before any step runs and passed to the interceptor as the workbook's
            // identity.
            var workbookName = workbook.Name;

            if (item.Format != Resources.DistributionFormatNone)
            {
                // For example, FileName "Q1 Sales" with Format Excel and a workbook saved as
                // "Book.xlsb" yields ".xlsb"; FileName "Q1 Sales.xlsx" with Format PDF yields
                // ".xlsx", which ValidateExtension then rejects.
                var extension = GetTargetExtension(workbook, item);
                ValidateExtension(extension, item);

                // The sanitized name's own extension is dropped and replaced by the validated one,
                // e.g. "Q1 Sales.xlsm" becomes "Q1 Sales" + ".xlsm".
                var filename = Path.GetFileNameWithoutExtension(_sanitizeFilename.Sanitize(item.FileName));
                sanitizedFilename = filename + extension;
                // May delete an existing file or throw when overwriting is off, before any
                // workbook change happens.
                targetFilePath = GetTargetFilePath(header, item, temporaryDirectoryScope.DirectoryPath, sanitizedFilename);
            }

            var selectionItems = _parseWorksheetSelection.Parse(item.TabSelection).ToArray();

            // Drives analytics tracking, the recalculation decision, blueprint instantiation and
            // custom-column filtering.
            var hasAnyBlueprintParameter = selectionItems.OfType<IBlueprint>().Any();

            // Without blueprints, the no-op object is used and the later casts to
            // IAnalyticsOperationTrackingScope yield null, so no metadata or completion is
            // recorded. Complete is reached only on the success path; an exception still disposes
            // the token.
            using var analyticsOperationToken = hasAnyBlueprintParameter
                ? (IDisposable)_analyticsOperationTrackingScopeFactory("DistributionWithBlueprints")
                : _dummyDisposable;

            // This accomplishes whitespace UX for the user in Excel so their next click is where one would expect it to be.
            await using var _ = await _restoreActiveWorksheetScopeFactory.CreateAsync(workbook);

            // Using declarations dispose in reverse order: this scope ends first, then the
            // active-worksheet restore, then the analytics token, then the temporary directory.
            // All of this happens after export and email, so worksheets created below still exist
            // while they are exported.
            await using var __ = await _deleteCreatedWorksheetsScopeFactory.CreateAsync(workbook);

            // For example, if a blueprint lists "Region" and the line's columns are {Region,
            // Quarter}, only {Quarter} is passed as a workbook-level parameter. Name matching
            // ignores case.
            var customColumns = ((Dictionary<string, object>)item.CustomColumns)
                // Remove custom columns that are referenced by blueprints, they are substituted per blueprint instance
                // If we did include them they would mess up the parameterization
                .Where(customColumn => !selectionItems.OfType<IBlueprint>()
                    .Any(blueprint => blueprint.CustomColumnNames.Any(blueprintCustomColumn =>
                        blueprintCustomColumn.Equals(customColumn.Key, StringComparison.OrdinalIgnoreCase))))
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            // Filled by InstantiateBlueprintsAsync and then shared by parameter substitution,
            // renaming, the sheet list and the email step.
            var instantiatedBlueprints = new List<IBlueprintInstance>();

            // Computed before any calculation scope opens, because it decides whether manual
            // calculation, filter reapplication, calculation waiting and zero-range hiding happen
            // at all.
            var recalculationRequired = await ShouldRecalculateAndReapplyFiltersAsync(workbook, header, item, hasAnyBlueprintParameter, selectionItems);

            // The synchronous calculation scope is used only for VBA-originated runs, and manual
            // calculation only when recalculation is required. Either one is otherwise replaced by
            // the no-op object.
            using (var calculationScope = _isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere
                ? _synchronousCalculationScopeFactory()
                : (IDisposable)_dummyDisposable)
            await using (var processingScope = recalculationRequired
                ? (IAsyncDisposable)(await _manualCalculationScopeFactory.CreateAsync())
                : _dummyDisposable)
            {
                if (hasAnyBlueprintParameter)
                {
                    // The instance count is recorded as invariant-formatted metadata only on a
                    // real analytics scope.
                    await InstantiateBlueprintsAsync(workbook, item, selectionItems, instantiatedBlueprints, cancellationToken);
                    (analyticsOperationToken as IAnalyticsOperationTrackingScope)?.IndicateMetadata("BlueprintCount", instantiatedBlueprints.Count.ToInvariantString(null));
                }

                // Runs even without blueprints or custom columns, with an empty dictionary and
                // list in that case.
                await SubstituteReportParametersAsync(workbook, customColumns, instantiatedBlueprints, cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();

                if (recalculationRequired)
                {
                    await ReportProgressAsync(Resources.StartingCalculation, cancellationToken);
                    // The signal is sent while the manual calculation scope is still open. The
                    // matching EnsureCalculationFinishedAsync is awaited only after the scope is
                    // disposed at the closing brace below. The PDF flag, email options and
                    // recipients are passed along with the workbook name.
                    await _interceptor.SignalToWaitForCalculationFinishedAsync(workbookName, item.Format == Resources.DistributionFormatPDF, header.EmailSendingOptions, item.EmailTo, cancellationToken);
                }
            }

            // Filters are reapplied and calculation is awaited outside the calculation scopes,
            // after they have been disposed.
            if (recalculationRequired)
            {
                await ReapplyFiltersAsync(workbook, cancellationToken);
                await ReportProgressAsync(Resources.AwaitingCalculationToFinish, cancellationToken);
                await _interceptor.EnsureCalculationFinishedAsync(workbookName, cancellationToken);
            }

            // Renaming happens after calculation so the returned map links each final sheet name
            // back to its name at instantiation for the PDF export.
            var blueprintInstanceInitialNameByFinalName = await SetBlueprintWorksheetNamesAsync(instantiatedBlueprints, cancellationToken);

            // Runs whether or not recalculation happened; it is controlled only by the header
            // flag.
            await RefreshPivotTables(header, workbook, cancellationToken);

            if (recalculationRequired)
            {
                await ProcessAutoHidingZeroRangesAsync(workbook, cancellationToken);
            }

            // VBA refresh callbacks fire only when the run did not originate from VBA.
            if (!_isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere)
            {
                await _notifyVbaRefreshComplete.InvokeCallbacks(cancellationToken);
            }

            // Non-blueprint sheets come first in selection order, followed by blueprint instances.
            // Renaming has already run, so the instances appear under their final names.
            var sheetNames = selectionItems.OfType<INonBlueprintWorksheetSelectionItem>().Select(x => x.WorksheetName)
                .Concat(instantiatedBlueprints.Select(x => x.InstantiatedWorksheet.Name)).ToList();

            var sendEmail = !string.IsNullOrEmpty(item.EmailTo);

            // Only when emailing to a WebDAV or SharePoint target is a local file path in the
            // system temp folder created. It gets a random name with the same extension, e.g.
            // "xk2p.abc.pdf". Otherwise it stays null and the email uses targetFilePath.
            var intermediatePdfPath = (sendEmail && _isWebDavOrSharePointPath.IsWebDavOrSharePointPath(targetFilePath))
                ? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + GetTargetExtension(workbook, item))
                : null;

            // The returned path replaces the computed one because the PDF exporter reports the
            // path it actually wrote.
            targetFilePath = await ExportWorkbookAsync(workbook, item, new CopyWorkbookTarget(targetFilePath, intermediatePdfPath), sheetNames, blueprintInstanceInitialNameByFinalName, cancellationToken);

            if (intermediatePdfPath != null && item.Format == Resources.DistributionFormatPDF)
            {
                // PDF export writes only to the given path, so the local copy for the email is exported separately.
                intermediatePdfPath = await _exportWorkbookAndItsAttachmentsToPdf.ExportWorkbookAsync(workbook, sheetNames,
                    blueprintInstanceInitialNameByFinalName, intermediatePdfPath, item.Password, cancellationToken);
            }

            if (sendEmail)
            {
                await ProcessEmailItemAsync(workbook, header, item, sanitizedFilename, intermediatePdfPath ?? targetFilePath, cancellationToken);

                // The local copy exists only when emailing, so it is removed right after the send.
                // If the send throws, this line does not run.
                if (intermediatePdfPath != null)
                {
                    File.Delete(intermediatePdfPath);
                }
            }

            (analyticsOperationToken as IAnalyticsOperationTrackingScope)?.Complete();
        }

        /// <summary>
        /// Returns true when there are blueprints, the header asks for a workbook refresh, or both
        /// email sending options and recipients are set. Otherwise a non-PDF line never
        /// recalculates. A PDF line recalculates only if the selected non-blueprint sheets contain
        /// attachment formulas, as the interceptor reports.
        /// </summary>
        private async Task<bool> ShouldRecalculateAndReapplyFiltersAsync(Microsoft.Office.Interop.Excel.Workbook workbook, DistributionTemplateHeader header, DistributionTemplateDetail item, bool hasAnyBlueprintParameter, IWorksheetSelectionItem[] selectionItems)
        {
            // ShouldRefreshWorkbook is compared with true, so null counts as false.
            if (hasAnyBlueprintParameter || header.ShouldRefreshWorkbook == true || (!string.IsNullOrEmpty(header.EmailSendingOptions) && !string.IsNullOrEmpty(item.EmailTo)))
                return true;
            if (item.Format != Resources.DistributionFormatPDF)
                return false;
            var worksheetNames = selectionItems.OfType<INonBlueprintWorksheetSelectionItem>().Select(x => x.WorksheetName).ToArray();
            return await _interceptor.DoesWorkbookContainAttachmentFormulasAsync(workbook, worksheetNames);
        }

        /// <summary>
        /// The dictionary holds only custom columns that no blueprint references; blueprint-bound
        /// values reach the parameterizer through the instance list instead.
        /// </summary>
        private async Task SubstituteReportParametersAsync(Microsoft.Office.Interop.Excel.Workbook workbook, Dictionary<string, object> workbookLevelParameters, List<IBlueprintInstance> instantiatedBlueprints, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            await ReportProgressAsync(Resources.SubstitutingReportParameters, token);

            await _reportParameterizer.RunAsync(workbook, new DistributionReportParameterizerOptions { WorkbookLevelParameters = workbookLevelParameters, InstantiatedBlueprints = instantiatedBlueprints });
        }

        /// <summary>
        /// Called only after the calculation scopes have closed and before the wait for calculation
        /// to finish.
        /// </summary>
        private async Task ReapplyFiltersAsync(Microsoft.Office.Interop.Excel.Workbook workbook, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            await ReportProgressAsync(Resources.ReapplyingFilters, token);

            await _reapplyAllFilters.ReapplyAsync(workbook);
        }

        /// <summary>
        /// Null ShouldRefreshPivotTables is treated as false; cancellation is checked even when no
        /// refresh happens.
        /// </summary>
        private async Task RefreshPivotTables(DistributionTemplateHeader header, Microsoft.Office.Interop.Excel.Workbook workbook, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            if (header.ShouldRefreshPivotTables is true)
            {
                await ReportProgressAsync(Resources.RefreshingPivotTablesAndExternalDataRanges, token);
                await _refreshAllPivotTables.RefreshAsync(workbook);
            }
        }

        /// <summary>
        /// Returns a map from each instance's final worksheet name to its name at instantiation.
        /// Two instances ending with the same final name would make Add throw.
        /// </summary>
        private async Task<IReadOnlyDictionary<string, string>> SetBlueprintWorksheetNamesAsync(List<IBlueprintInstance> instantiatedBlueprints, CancellationToken token)
        {
            var initialNameByFinalName = new Dictionary<string, string>();

            if (!instantiatedBlueprints.Any())
                return initialNameByFinalName;

            token.ThrowIfCancellationRequested();

            await ReportProgressAsync(Resources.SettingBlueprintWorksheetNames, token);

            foreach (var blueprint in instantiatedBlueprints)
            {
                // Yields around each rename so the Excel thread runs between renames; the initial
                // name is read before SetNameAsync changes it.
                await _switchToMacroContext.YieldAsync();
                var initalName = blueprint.InstantiatedWorksheet.Name;
                await _setBlueprintInstanceWorksheetName.SetNameAsync(blueprint);
                await _switchToMacroContext.YieldAsync();
                initialNameByFinalName.Add(blueprint.InstantiatedWorksheet.Name, initalName);
            }

            return initialNameByFinalName;
        }

        /// <summary>
        /// Runs only after a recalculation, and uses the Allow mode so ranges already processed may
        /// be processed again.
        /// </summary>
        private async Task ProcessAutoHidingZeroRangesAsync(Microsoft.Office.Interop.Excel.Workbook workbook, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            await ReportProgressAsync(Resources.ProcessingAutoHideZeroRanges, token);
            await _autoHideZeroRanges.ProcessAutoHideRangesAsync(workbook,
                HideZeroRangesSameRangeRepeatedProcessingMode.Allow, token);
        }

        /// <summary>
        /// The email sender gets the file to attach (targetFilePath) and, separately, the sanitized
        /// name it should carry (destinationFileName); these differ for the temp-folder copy.
        /// </summary>
        private async Task ProcessEmailItemAsync(Microsoft.Office.Interop.Excel.Workbook workbook, DistributionTemplateHeader header,
                DistributionTemplateDetail item, string destinationFileName, string targetFilePath, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            await ReportProgressAsync(Resources.PreparingEmailItem, token);
            await _switchToMacroContext.YieldAsync();

            using (_emailProcessingScopeFactory(workbook, item))
            {
                await _distributionEmailSender.ProcessAsync(item, targetFilePath, destinationFileName,
                    header.EmailSendingOptions);
            }
        }

        /// <summary>
        /// Maps the three Excel formats to a formula-copy mode and copies the workbook, then tells
        /// the interceptor about the copy. PDF goes to the PDF exporter instead. Format None does
        /// nothing and returns the incoming path, which is empty.
        /// </summary>
        private async Task<string> ExportWorkbookAsync(Microsoft.Office.Interop.Excel.Workbook workbook, DistributionTemplateDetail item, CopyWorkbookTarget target, IReadOnlyCollection<string> sheetNames, IReadOnlyDictionary<string, string> blueprintInstanceInitialNameByFinalName, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            var targetFilePath = target.TargetFilePath;
            await _switchToMacroContext.YieldAsync();
            await ReportProgressAsync(Resources.ExportingWorkbook, token);

            CopyWorkbookFormulasMode? copyMode = null;
            if (item.Format == Resources.DistributionFormatExcelRemoveTalbevia)
            {
                copyMode = CopyWorkbookFormulasMode.RemoveTalbeviaFormulas;
            }
            else if (item.Format == Resources.DistributionFormatExcelRemoveAllFormulas)
            {
                copyMode = CopyWorkbookFormulasMode.RemoveAllFormulas;
            }
            else if (item.Format == Resources.DistributionFormatExcel)
            {
                copyMode = CopyWorkbookFormulasMode.KeepFormulas;
            }

            if (copyMode is not null)
            {
                // The copy receives both the target and the optional local path, and overwrites an
                // existing file; only the listed sheet names are copied, with the line's password.
                await _copyWorkbook.CopyWorkbookAsync(workbook, target,
                            overwriteIfExist: true, copyMode.Value,
                            sheetNames, item.Password);
                _interceptor.HandleWorkbookCopy(workbook, targetFilePath, copyMode.Value, item.Password);
            }

            if (item.Format == Resources.DistributionFormatPDF)
            {
                // Export workbook to file
                targetFilePath = await _exportWorkbookAndItsAttachmentsToPdf.ExportWorkbookAsync(workbook, sheetNames,
                    blueprintInstanceInitialNameByFinalName, targetFilePath, item.Password, token);
            }
            else if (item.Format != Resources.DistributionFormatNone && copyMode is null)
            {
                throw new NotImplementedException("Unknown format type: " + item.Format);
            }

            return targetFilePath;
        }

        /// <summary>
        /// Instances from every blueprint are appended to the shared list in blueprint order. The
        /// progress counter runs across all blueprints: two blueprints yielding 3 and 2 instances
        /// report 1 through 5.
        /// </summary>
        private async Task InstantiateBlueprintsAsync(Microsoft.Office.Interop.Excel.Workbook workbook, DistributionTemplateDetail item,
            IEnumerable<IWorksheetSelectionItem> selectionItems, List<IBlueprintInstance> instantiatedBlueprints,
            CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            await ReportProgressAsync(Resources.GeneratingWorksheetsFromBlueprintTemplates, token);

            var totalBlueprintsProcessed = 0;
            foreach (var blueprint in selectionItems.OfType<IBlueprint>())
            {
                // Substitution values are drawn from the full, unfiltered custom columns, unlike
                // the filtered dictionary used for workbook-level parameters; the instance stream
                // honours the token.
                await foreach (var instantiatedBlueprint in
                    _instantiateBlueprint.InstantiateAsync(workbook, blueprint, _blueprintSubstitutionValuesExtractor.GetAllPossibleSubstitutionValues(blueprint, (Dictionary<string, object>)item.CustomColumns)).WithCancellation(token))
                {
                    token.ThrowIfCancellationRequested();
                    instantiatedBlueprints.Add(instantiatedBlueprint);

                    _gentleProgressEventSource.ReportProgress(Resources.GeneratingWorksheetsFromBlueprintsP0Created.Format(++totalBlueprintsProcessed));
                }
            }
        }

        /// <summary>
        /// An empty Path writes into the per-call temporary directory. A WebDAV or SharePoint path
        /// is joined as a URL. A local path has its directory created and any existing file deleted
        /// or rejected, depending on the Overwrite flag.
        /// </summary>
        private string GetTargetFilePath(DistributionTemplateHeader header, DistributionTemplateDetail item, string temporaryDirectoryPath, string destinationFileName)
        {
            string targetFilePath;

            if (string.IsNullOrEmpty(item.Path))
            {
                targetFilePath = Path.Combine(temporaryDirectoryPath, destinationFileName);
            }
            else if (_isWebDavOrSharePointPath.IsWebDavOrSharePointPath(item.Path))
            {
                targetFilePath = Url.Combine(item.Path, destinationFileName);
            }
            else
            {
                if (!Directory.Exists(item.Path))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(item.Path);
                }

                targetFilePath = Path.Combine(item.Path, destinationFileName);
                // Overwrite is compared with true, so null counts as false and an existing file
                // raises DistributionOverwriteNotEnabledException.
                if (header.Overwrite == true)
                {
                    File.Delete(targetFilePath);
                }
                else
                {
                    _validateFileExists.ValidateDoesNotExist(targetFilePath, _ => new DistributionOverwriteNotEnabledException(targetFilePath));
                }
            }

            return targetFilePath;
        }

        /// <summary>
        /// Accepts ".pdf" for PDF and the four Excel extensions for the Excel formats. Any other
        /// format throws UnsupportedDistributionFormatException. The match is exact and
        /// case-sensitive, so ".PDF" or ".XLSX" raise DistributionInvalidExtensionException.
        /// </summary>
        private static void ValidateExtension(string targetExtension, DistributionTemplateDetail item)
        {
            var validExtensions = new string[] { };
            if (item.Format == Resources.DistributionFormatPDF)
            {
                validExtensions = new[] { ".pdf" };
            }
            else if (item.Format == Resources.DistributionFormatExcel || item.Format == Resources.DistributionFormatExcelRemoveAllFormulas || item.Format == Resources.DistributionFormatExcelRemoveTalbevia)
            {
                validExtensions = new[] { ".xlsb", ".xls", ".xlsx", ".xlsm" };
            }
            else
            {
                throw new UnsupportedDistributionFormatException(item);
            }

            if (!validExtensions.Any(e => e == targetExtension))
            {
                throw new DistributionInvalidExtensionException(item, targetExtension);
            }
        }

        /// <summary>
        /// The file name's extension wins. If it has none, a non-PDF line takes the workbook's
        /// extension. The default (".pdf" or ".xlsx") applies only when neither yields one, e.g. an
        /// unsaved workbook whose name has no extension.
        /// </summary>
        private static string GetTargetExtension(Microsoft.Office.Interop.Excel.Workbook workbook, DistributionTemplateDetail item)
        {
            // A PDF line with no extension in FileName always gets ".pdf", because the workbook
            // fallback below is skipped for PDF.
            string defaultTargetExtension = item.Format == Resources.DistributionFormatPDF ? ".pdf" : ".xlsx";
            string filenameExtension = Path.GetExtension(item.FileName);

            // If no extension is detected in the item.FileName, we fallback on the extension of the workbook.
            if (string.IsNullOrEmpty(filenameExtension) && item.Format != Resources.DistributionFormatPDF)
            {
                filenameExtension = Path.GetExtension(workbook.FullName);
            }

            if (!string.IsNullOrEmpty(filenameExtension))
            {
                return filenameExtension;
            }
            return defaultTargetExtension;
        }
    }
}
