/*
 * Copies an open Excel workbook to a new file, optionally keeping only selected visible tabs and
 * replacing either all formulas or only Talbevia formulas with their values. The dialog entry
 * point asks for a target path and confirms overwriting. The activate entry point refuses to run
 * while a calculation is in progress. Both end in one internal copy routine that leaves the copy
 * open, while the general entry point closes it after saving. That routine opens a temporary full
 * copy of the source or copies the chosen sheets into a new workbook, then strips formulas or
 * presets connections and options, breaks links back to the source, fixes pivot sources and saves.
 * Formula removal treats dynamic-array spills, legacy array formulas and plain cells separately,
 * checking pivot caches, chart sheets and traced dependents before turning a spill into static
 * values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.RuntimeEnvironment;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Cref;
using Talbevia.Reports.ExcelInterop.Functions;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.Util;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
    /// <summary>
    /// Holds no per-copy state of its own; the shared state it changes is the connections manager's
    /// automatic-loading flag and the Excel application's calculation mode.
    /// </summary>
    public class CopyWorkbookService : ICopyWorkbook
    {
        /// <summary>
        /// Caps how many traced dependents of a spill parent are inspected, so a formula referenced
        /// from many cells is judged on its first 100 dependents only.
        /// </summary>
        private const int _maxDependentsToProcess = 100;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IOpenWorkbook _openWorkbook;
        private readonly ICloseWorkbook _closeWorkbook;
        private readonly ISystemInformation _systemInformation;
        private readonly IIsWebDavOrSharePointPath _isWebDavOrSharePointPath;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IIsCalculationInProgressObservable _isCalculationInProgressObservable;
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IFormulaHelper _formulaHelper;
        private readonly IGetActiveWorkbook _getActiveWorkbook;
        private readonly IGetSpillInfo _getSpillInfo;
        private readonly IGetReferenceComponents _getReferenceComponents;
        private readonly IFindName _findName;
        private readonly IFindWorksheet _findWorksheet;
        private readonly IGetRangeIntersection _getRangeIntersection;
        private readonly ICopySpillingRangeService _copySpillingRange;
        private readonly IWorkbookConnectionsManager _workbookConnectionsManager;
        private readonly IWorkbookOptionsManager _workbookOptionsManager;
        private readonly IGetWorkbookOptions _getWorkbookOptions;
        private readonly ISpecializeComException _specializeComException;
        private readonly IIsOneDrivePath _isOneDrivePath;
        private readonly IHandleProcessCorruptedState _handleProcessCorruptedState;
        private readonly IFixPivotTableSourceRangeReferencesInCopiedWorksheet _fixPivotTableSourceRangeReferences;
        private readonly Func<ISynchronousFunctionCalculationScope> _synchronousFunctionCalculationScopeFactory;
        private readonly IExcelScopeFactory<IManualExcelCalculationScope> _manualExcelCalculationScopeFactory;
        private readonly IExcelScopeFactory<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScopeFactory;
        private readonly IExcelScopeFactory<IDisableAndRestoreAutoFilterScope> _disableAndRestoreAutoFilterScopeFactory;
        private readonly IExcelScopeFactory<ICreateTemporaryWorkbookCopyScope, object> _createTemporaryWorkbookCopyScope;
        private readonly IExcelScopeFactory<IUnprotectWorkbookAndWorksheetsScope, object, string> _unprotectWorkbookAndWorksheetsScopeFactory;

        public CopyWorkbookService(
            IMessageBoxService messageBoxService,
            IOpenWorkbook openWorkbook,
            ICloseWorkbook closeWorkbook,
            ISystemInformation systemInformation,
            IIsWebDavOrSharePointPath isWebDavOrSharePointPath,
            ISwitchToMacroContext switchToMacroContext,
            IIsCalculationInProgressObservable isCalculationInProgressObservable,
            IGetExcelApplication getExcelApplication,
            IFormulaHelper formulaHelper,
            IGetActiveWorkbook getActiveWorkbook,
            IGetSpillInfo getSpillInfo,
            IGetReferenceComponents getReferenceComponents,
            IFindName findName,
            IFindWorksheet findWorksheet,
            IGetRangeIntersection getRangeIntersection,
            ICopySpillingRangeService copySpillingRange,
            IWorkbookConnectionsManager workbookConnectionsManager,
            IWorkbookOptionsManager workbookOptionsManager,
            IGetWorkbookOptions getWorkbookOptions,
            ISpecializeComException specializeComException,
            IIsOneDrivePath isOneDrivePath,
            IHandleProcessCorruptedState handleProcessCorruptedState,
            IFixPivotTableSourceRangeReferencesInCopiedWorksheet fixPivotTableSourceRangeReferences,
            Func<ISynchronousFunctionCalculationScope> synchronousFunctionCalculationScopeFactory,
            IExcelScopeFactory<IManualExcelCalculationScope> manualExcelCalculationScopeFactory,
            IExcelScopeFactory<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory,
            IExcelScopeFactory<IDisableAndRestoreAutoFilterScope> disableAndRestoreAutoFilterScopeFactory,
            IExcelScopeFactory<ICreateTemporaryWorkbookCopyScope, object> createTemporaryWorkbookCopyScope,
            IExcelScopeFactory<IUnprotectWorkbookAndWorksheetsScope, object, string> unprotectWorkbookAndWorksheetsScopeFactory)
        {
            _messageBoxService = messageBoxService;
            _openWorkbook = openWorkbook;
            _closeWorkbook = closeWorkbook;
            _systemInformation = systemInformation;
            _isWebDavOrSharePointPath = isWebDavOrSharePointPath;
            _switchToMacroContext = switchToMacroContext;
            _isCalculationInProgressObservable = isCalculationInProgressObservable;
            _getExcelApplication = getExcelApplication;
            _formulaHelper = formulaHelper;
            _getActiveWorkbook = getActiveWorkbook;
            _getSpillInfo = getSpillInfo;
            _copySpillingRange = copySpillingRange;
            _workbookConnectionsManager = workbookConnectionsManager;
            _workbookOptionsManager = workbookOptionsManager;
            _getWorkbookOptions = getWorkbookOptions;
            _specializeComException = specializeComException;
            _isOneDrivePath = isOneDrivePath;
            _handleProcessCorruptedState = handleProcessCorruptedState;
            _fixPivotTableSourceRangeReferences = fixPivotTableSourceRangeReferences;
            _synchronousFunctionCalculationScopeFactory = synchronousFunctionCalculationScopeFactory;
            _manualExcelCalculationScopeFactory = manualExcelCalculationScopeFactory;
            _indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
            _disableAndRestoreAutoFilterScopeFactory = disableAndRestoreAutoFilterScopeFactory;
            _createTemporaryWorkbookCopyScope = createTemporaryWorkbookCopyScope;
            _unprotectWorkbookAndWorksheetsScopeFactory = unprotectWorkbookAndWorksheetsScopeFactory;
            _getRangeIntersection = getRangeIntersection;
            _getReferenceComponents = getReferenceComponents;
            _findName = findName;
            _findWorksheet = findWorksheet;
        }

        public async Task CopyToNewWorkbookAsync(Excel.Workbook sourceWorkbook, CopyWorkbookFormulasMode formulasMode)
        {
            // A FullName with no extension, as for a workbook never saved, stops the copy before
            // any dialog, because the extension picks both the dialog filter and the saved file
            // format.
            var extension = Path.GetExtension(sourceWorkbook.FullName);
            if (string.IsNullOrEmpty(extension))
            {
                throw new MustSaveFileBeforeCopyingException();
            }

            // Only a rooted FullName yields a folder; otherwise the suggested name has no
            // directory part.
            var baseDirectory = string.Empty;
            if (Path.IsPathRooted(sourceWorkbook.FullName))
            {
                baseDirectory = Path.GetDirectoryName(sourceWorkbook.FullName);
            }

            await _switchToMacroContext.YieldAsync();

            // The suggestion keeps folder and extension and appends a resource suffix to the base
            // name, so Sales.xlsx is offered as "Sales <suffix>.xlsx" in the same folder.
            var initialFileName = Path.Combine(
                baseDirectory,
                Path.GetFileNameWithoutExtension(sourceWorkbook.FullName) + " " + Resources.NoFormulasFileSuffix + extension);
            // GetSaveAsFilename returns the chosen path as a string, or the Boolean False when the
            // dialog is cancelled, so the as-cast turns a cancel into null. The filter pairs a
            // description with the source's extension, limiting the dialog to that one type.
            var targetFilePath = _getExcelApplication.Application.GetSaveAsFilename(
                initialFileName,
                Resources.ExcelFile + " (*" + extension + ")," + extension,
                Type.Missing,
                Resources.SaveCopyWithoutFormulasDialogTitle) as string;

            // Null or empty means no path was chosen; nothing is copied and no message is shown.
            if (targetFilePath == null ||
                targetFilePath == string.Empty)
            {
                return;
            }

            // Only an existing local file triggers the overwrite prompt, because WebDAV or
            // SharePoint paths never count as existing; any answer other than OK cancels.
            var shouldCancel = DoesWorkbookExist(targetFilePath);
            if (shouldCancel)
            {
                shouldCancel = await _messageBoxService.ShowConfirmationOkCancelAsync(
                    Resources.ConfirmSaveAs,
                    StringExtensions.Format(Resources.FileAlreadyExists, Path.GetFileName(targetFilePath))) != DialogResult.OK;
            }

            if (shouldCancel)
            {
                return;
            }

            await CopyToWorkbookAndActivateAsync(sourceWorkbook, formulasMode, targetFilePath);
        }

        public async Task CopyToWorkbookAndActivateAsync(Excel.Workbook sourceWorkbook, CopyWorkbookFormulasMode formulasMode, string targetFilePath)
        {
            // A copy requested while a calculation runs is refused with a warning that is shown or
            // scheduled, and nothing is copied.
            if (_isCalculationInProgressObservable.CurrentIsCalculationInProgress)
            {
                _messageBoxService.ShowOrScheduleWarning(Resources.ProductName, Resources.CalculationsInProgress);
                return;
            }

            // No tab filter, no password and no temporary local path, so the whole workbook is
            // copied; the copy is left open instead of being closed after saving.
            await CopyWorkbookInternalAsync(
                sourceWorkbook: sourceWorkbook,
                target: new CopyWorkbookTarget(targetFilePath, null),
                overwriteIfExist: true,
                formulasMode: formulasMode,
                tabsToInclude: Array.Empty<string>(),
                password: string.Empty,
                shouldCloseWorkbookCopy: false);
        }

        public async Task CopyWorkbookAsync(
            Excel.Workbook sourceWorkbook,
            CopyWorkbookTarget target,
            bool overwriteIfExist,
            CopyWorkbookFormulasMode formulasMode,
            IReadOnlyCollection<string> tabsToInclude,
            string password)
        {
            // Uses the default of closing the copy once it is saved.
            await CopyWorkbookInternalAsync(sourceWorkbook, target, overwriteIfExist, formulasMode, tabsToInclude, password);
        }

        private async Task CopyWorkbookInternalAsync(
            Excel.Workbook sourceWorkbook,
            CopyWorkbookTarget target,
            bool overwriteIfExist,
            CopyWorkbookFormulasMode formulasMode,
            IReadOnlyCollection<string> tabsToInclude,
            string password,
            bool shouldCloseWorkbookCopy = true)
        {
            // An existing target with overwriting off ends the call silently, with no exception
            // and no copy.
            if (DoesWorkbookExist(target.TargetFilePath) &&
                overwriteIfExist == false)
            {
                return;
            }

            // The source name is read up front and used only to label the CopyWorkbookException if
            // the copy fails.
            var sourceWorkbookName = sourceWorkbook.Name;
            Excel.Workbook destinationWorkbook = null;
            // These scopes are disposed in reverse order when the method exits, after the finally
            // block has run: manual calculation first, then synchronous function calculation, then
            // the long-operation scope, which is given the copied workbook to activate only when
            // the copy succeeded.
            await using var indicateLongExcelOperationScope = await _indicateLongExcelOperationScopeFactory.CreateAsync();
            using var synchronousFunctionCalculationScope = _synchronousFunctionCalculationScopeFactory();
            await using var manualExcelCalculationScope = await _manualExcelCalculationScopeFactory.CreateAsync();

            try
            {
                // Automatic loading of connections stays off while the copy is opened and
                // processed; the finally block turns it back on after both success and failure.
                _workbookConnectionsManager.LoadConnectionsAutomatically = false;
                destinationWorkbook = await CopyWorkbookAsyncImpl(sourceWorkbook, target, formulasMode, tabsToInclude, password);
                indicateLongExcelOperationScope.WorkbookToActivate = destinationWorkbook;
            }
            catch (Exception exception)
            {
                // Every failure of the copy routine, including the empty-visible-selection and
                // unsupported-extension exceptions, reaches the caller wrapped with the source
                // workbook's name.
                throw new CopyWorkbookException(sourceWorkbookName, exception);
            }
            finally
            {
                _workbookConnectionsManager.LoadConnectionsAutomatically = true;

                // reason for option not to close is that selected tabs workbook can have 1 sheet only and if the name of the sheet is the same as the workbook - error is thrown
                // also COMException might be raised while closing. Instead of checking whether it happens while saving is was removed
                if (shouldCloseWorkbookCopy &&
                    destinationWorkbook != null)
                {
                    // Give Excel time to release the file.
                    // Otherwise, can happen that on ARM processors saving has finished but
                    // the file handle is not released yet and an exception is thrown on close.
                    // We do it here because we are in the finally and closing of the file after saving is done.
                    if (_systemInformation.IsRunningOnArmProcessor())
                    {
                        // ConfigureAwait(false) may resume away from the Excel context, so the
                        // following YieldAsync returns to the macro context before the close
                        // touches COM again.
                        await Task.Delay(1000).ConfigureAwait(false);
                        await _switchToMacroContext.YieldAsync();
                    }

                    // destinationWorkbook is set only when the copy routine returned, which means
                    // its save has already finished, so closing without saving discards nothing.
                    _closeWorkbook.Close(
                        destinationWorkbook,
                        target.TargetFilePath,
                        shouldSaveChanges: false);
                }

                // Forcing a collection and waiting for finalizers lets the COM wrappers of Excel
                // objects used during the copy be finalized before the method returns, on success
                // and on failure.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Returns the saved copy still open; whether it is closed is decided by the caller.
        /// </summary>
        private async Task<Excel.Workbook> CopyWorkbookAsyncImpl(
            Excel.Workbook sourceWorkbook,
            CopyWorkbookTarget target,
            CopyWorkbookFormulasMode formulasMode,
            IReadOnlyCollection<string> tabsToInclude,
            string password)
        {
            // Only visible sheets left out of the selection are collected, and they are deleted
            // later only in the branch that opens a full copy because selected tabs hold tables.
            // For an empty selection the list is empty.
            var tabsToRemoveAfterProcessing = ValidateTabSelection(sourceWorkbook, tabsToInclude);

            Excel.Workbook destinationWorkbook;
            // The scope provides a temporary copy of the source on disk; its path is both the file
            // opened for a full copy and the theme source for a sheet copy. It is disposed when
            // this method returns, after saving.
            await using var temporaryWorkbookCopyScope = await _createTemporaryWorkbookCopyScope.CreateAsync(sourceWorkbook);

            var shouldCopyEntireWorkbook = tabsToInclude.Any() == false;

            // Selected sheets containing list objects send the copy down the full-copy path, with
            // unwanted tabs deleted afterwards instead of sheets copied one by one.
            var selectedTabsContainListObjects = shouldCopyEntireWorkbook == false &&
                TabsContainListObjects(sourceWorkbook, tabsToInclude);

            await _switchToMacroContext.YieldAsync();

            if (shouldCopyEntireWorkbook || selectedTabsContainListObjects)
            {
                destinationWorkbook = _openWorkbook.Open(temporaryWorkbookCopyScope.FileToDeletePath);
            }
            else
            {
                // Indexing Sheets with an array of names returns those sheets as a group; copying
                // it with no destination creates a new workbook holding only them, which Excel
                // makes active.
                dynamic sourceWorksheets = sourceWorkbook.Sheets[tabsToInclude.ToArray()];
                sourceWorksheets.Copy();

                // Once we create a copy of the workbook we want to continue the process inside the new workbook.
                // This way we ensure that we return to the correct workbook.
                destinationWorkbook = _getActiveWorkbook.GetActiveWorkbook();
            }

            // https://stackoverflow.com/questions/42334251/vba-error-when-copying-worksheet-with-userprotectedranges/42347604#42347604
            await using var unprotectWorkbookAndWorksheetsScope = await _unprotectWorkbookAndWorksheetsScopeFactory.CreateAsync(destinationWorkbook, null);

            if (shouldCopyEntireWorkbook == false &&
                selectedTabsContainListObjects == false)
            {
                // Only the sheet-copy path applies the theme, reading it from the temporary copy
                // file; the other paths already opened that file directly.
                destinationWorkbook.ApplyTheme(temporaryWorkbookCopyScope.FileToDeletePath);
            }

            // Runs before unwanted tabs are deleted and before links are broken, so formulas in
            // kept tabs are converted while the sheets they may refer to still exist.
            await RemoveFormulasIfNeededAsync(
                sourceWorkbook,
                destinationWorkbook,
                tabsToInclude,
                target.TargetFilePath,
                formulasMode);

            // Deletion happens only when leftover visible tabs exist and the full-copy path was
            // used. With visible A and B, hidden C and selection {A} where A has a table, B is
            // deleted while A and C stay.
            if (tabsToRemoveAfterProcessing.Count > 0 &
                selectedTabsContainListObjects == true)
            {
                _handleProcessCorruptedState.RunSilent(() => {
                    dynamic sheets = destinationWorkbook.Sheets[tabsToRemoveAfterProcessing.ToArray()];
                    sheets.Delete();
                });
            }

            await _switchToMacroContext.YieldAsync();
            // Recalculate during save if needed. This can be removed once we release a version where automatic calculation is not default.
            _getExcelApplication.Application.Calculation = Excel.XlCalculation.xlCalculationAutomatic;

            // An empty or whitespace-only password leaves the copy without a password.
            if (!string.IsNullOrWhiteSpace(password))
            {
                destinationWorkbook.Password = password;
            }

            // Worksheets is 1-based and excludes chart sheets, so this activates the first
            // worksheet before saving.
            dynamic destinationFirstWorksheet =
                destinationWorkbook.Worksheets[1];
            destinationFirstWorksheet.Activate();

            // Links are broken after formula processing, so external references to the source file
            // still left in the copy become values and the copy no longer depends on that file.
            BreakLinksToSourceWorkbook(sourceWorkbook, destinationWorkbook);

            await _fixPivotTableSourceRangeReferences.FixAsync(sourceWorkbook, destinationWorkbook);

            // The file format follows the target extension, and an unsupported extension throws
            // before anything is written; xlNoChange keeps the current access mode.
            SafelyProcessWorkbookSaving(sourceWorkbook, target.TargetFilePath, path => destinationWorkbook.SaveAs(
                path,
                GetXlfileFormat(Path.GetExtension(path)),
                AccessMode: Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange));

            if (target.TemporaryLocalTargetPath != null)
            {
                // SaveCopyAs writes a second file at the temporary local path without changing the
                // path the open copy is associated with.
                SafelyProcessWorkbookSaving(sourceWorkbook, target.TemporaryLocalTargetPath, path => destinationWorkbook.SaveCopyAs(path));
            }

            return destinationWorkbook;
        }

        private bool DoesWorkbookExist(string path)
        {
            // Paths recognised as WebDAV or SharePoint always count as not existing, so they never
            // cause an overwrite prompt or the early return for an existing target.
            return _isWebDavOrSharePointPath.IsWebDavOrSharePointPath(path) == false &&
                File.Exists(path);
        }

        private static List<string> ValidateTabSelection(Excel.Workbook sourceWorkbook, IReadOnlyCollection<string> tabsToInclude)
        {
            // An empty selection means the whole workbook, so nothing is to be removed and no
            // check is needed.
            if (tabsToInclude.Any() == false)
            {
                return new List<string>();
            }

            var tabsThatShouldBeRemoved = new List<string>();
            var selectedVisibleTabs = new List<string>();
            // Matching uses the current culture and ignores case, and hidden sheets are skipped
            // entirely. With visible A and B, hidden C and selection {"a", "C"}, A is selected and
            // B is listed for removal; with {"C"} alone no visible tab matches and the next check
            // throws.
            foreach (var visibleSheetName in GetVisibleSheetNames(sourceWorkbook))
            {
                if (tabsToInclude.Contains(visibleSheetName, StringComparer.CurrentCultureIgnoreCase))
                {
                    selectedVisibleTabs.Add(visibleSheetName);
                }
                else
                {
                    tabsThatShouldBeRemoved.Add(visibleSheetName);
                }
            }

            if (selectedVisibleTabs.Count == 0)
            {
                throw new ShouldSelectAtLeastOneVisibleTabException();
            }

            return tabsThatShouldBeRemoved;
        }

        private async Task RemoveFormulasIfNeededAsync(
            Excel.Workbook sourceWorkbook,
            Excel.Workbook destinationWorkbook,
            IReadOnlyCollection<string> tabsToInclude,
            string targetFilePath,
            CopyWorkbookFormulasMode formulasMode)
        {
            // Both removal modes share one path that differs only in whether all formulas or only
            // Talbevia ones are cleared; every other mode keeps formulas and presets connections
            // and options instead.
            switch (formulasMode)
            {
                case CopyWorkbookFormulasMode.RemoveAllFormulas:
                case CopyWorkbookFormulasMode.RemoveTalbeviaFormulas:
                    // sourceWorkbook.UserStatus could be used. But if user modifies a workbook - new status can be invoked, so
                    // to be 100% sure data is kept the same as workbook - we are checking all workbook options before saving no matter whether file
                    // was modified or not
                    var shouldUseFastButUnreliableRemoveAllFormulasAlgorithm = _getWorkbookOptions.GetWorkbookOptions(sourceWorkbook.Name).ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm;

                    // The fast-algorithm flag comes from the source workbook's options, looked up
                    // by the source name.
                    await RemoveFormulasAsync(
                        destinationWorkbook,
                        shouldRemoveTalbeviaFormulasOnly: formulasMode == CopyWorkbookFormulasMode.RemoveTalbeviaFormulas,
                        shouldUseFastButUnreliableRemoveAllFormulasAlgorithm,
                        tabsToInclude);
                    break;
                default:
                    // Connections are preset under the target's file name, so a target ending in
                    // \Sales.xlsx registers them for Sales.xlsx.
                    var newWorkbookName = Path.GetFileName(targetFilePath);
                    var wasConnectionCreated =
                        _workbookConnectionsManager.PresetConnectionsFromLoadedWorkbook(destinationWorkbook, newWorkbookName, sourceWorkbook);
                    if (wasConnectionCreated)
                    {
                        // Only need to copy other settings if we copied the connection worksheet.
                        _workbookOptionsManager.PresetOptionsFromLoadedWorkbook(destinationWorkbook, newWorkbookName, sourceWorkbook);
                    }

                    break;
            }
        }

        /// <summary>
        /// Runs one save action through the corrupted-state handler and turns COM failures into
        /// program exceptions naming the target path; other exceptions pass through unchanged.
        /// </summary>
        private void SafelyProcessWorkbookSaving(Excel.Workbook sourceWorkbook, string targetFilePath, Action<string> saveToTargetPath)
        {
            try
            {
                using var _ = new SupressWorkbookSaveHandlingScope();
                _handleProcessCorruptedState.RunSilent(() => saveToTargetPath(targetFilePath));
            }
            catch (COMException comException)
            {
                // A name-not-found error on a OneDrive path becomes OneDriveIsBusyException;
                // elsewhere the pivot header check runs first, and if it does not throw, the
                // failure ends as ErrorSavingFileException carrying the original COM error.
                if (_specializeComException.Specialize(comException) is NameNotFoundComException)
                {
                    if (_isOneDrivePath.IsOneDrivePath(targetFilePath))
                    {
                        throw new OneDriveIsBusyException();
                    }

                    _fixPivotTableSourceRangeReferences.CheckHasAnyPivotTableSourcingFromHeaderWithUnsupportedSymbols(sourceWorkbook);
                }

                throw new ErrorSavingFileException(targetFilePath, comException);
            }
        }

        private static IEnumerable<string> GetVisibleSheetNames(Excel.Workbook workbook)
        {
            // Worksheets and chart sheets are yielded only when fully visible; hidden and very
            // hidden sheets, and any other sheet type, are skipped. Names come back lazily in the
            // workbook's sheet order.
            foreach (object sheet in workbook.Sheets)
            {
                if (sheet is Excel.Worksheet worksheet && worksheet.Visible == Excel.XlSheetVisibility.xlSheetVisible)
                {
                    yield return worksheet.Name;
                }
                else if (sheet is Excel.Chart chart && chart.Visible == Excel.XlSheetVisibility.xlSheetVisible)
                {
                    yield return chart.Name;
                }
            }
        }

        private void BreakLinksToSourceWorkbook(Excel.Workbook sourceWorkbook, Excel.Workbook destinationWorkbook)
        {
            try
            {
                // Only Excel-workbook links pointing at the source's full path are broken.
                destinationWorkbook.BreakLink(
                    sourceWorkbook.FullName,
                    Excel.XlLinkType.xlLinkTypeExcelLinks);
            }
            catch (COMException comException) when (_specializeComException.Specialize(comException) is NameNotFoundComException)
            {
                // this means there are no links
            }
            catch (Exception ex)
            {
                // Any other failure is written to trace and ignored, so a failed link break never
                // stops the save.
                Trace.WriteLine(ex);
            }
        }

        private async Task RemoveFormulasAsync(
            Excel.Workbook workbook,
            bool shouldRemoveTalbeviaFormulasOnly,
            bool shouldUseFasterAlgorithmForRemovingAllFormulas,
            IReadOnlyCollection<string> tabsToProcess)
        {
            var shouldRemoveAllFormulas = shouldRemoveTalbeviaFormulasOnly == false;
            // The holder of named items with formulas is created lazily and shared by all sheets
            // of this call.
            var namedItemsWithFormulasHolder = new Lazy<NamedItemsWithFormulasHolder>(
                () => new NamedItemsWithFormulasHolder(workbook, _formulaHelper));
            if (shouldRemoveAllFormulas)
            {
                // When all formulas go, the holder is built up front, before any sheet changes; in
                // Talbevia-only mode it is built the first time a cell needs the name check, or at
                // the end otherwise.
                _ = namedItemsWithFormulasHolder.Value;
            }

            var worksheets = _findWorksheet.FindWorksheets(workbook, tabsToProcess);
            foreach (var sheet in worksheets)
            {
                // A new auto-filter scope per sheet is disposed at the end of each iteration,
                // including the continue paths, so filters are restored sheet by sheet.
                await using var disableAndRestoreAutoFilterScope = await _disableAndRestoreAutoFilterScopeFactory.CreateAsync();

                await _switchToMacroContext.YieldAsync();
                disableAndRestoreAutoFilterScope.ActivateIfNeeded(sheet);

                // The fast path is taken only when all formulas are removed and the source's
                // options ask for it; it replaces every used cell with its own value in one call,
                // with no spill, array or dependency handling.
                if (shouldRemoveAllFormulas &
                    shouldUseFasterAlgorithmForRemovingAllFormulas == true)
                {
                    // the fast way, leaving only formatting
                    sheet.UsedRange.Value2 = sheet.UsedRange.Value2;
                    continue;
                }

                Excel.Range formulasRange;
                try
                {
                    // SpecialCells throws a COMException when no cell matches, which is the normal
                    // result for a sheet without formulas.
                    formulasRange = sheet.UsedRange.SpecialCells(
                        Excel.XlCellType.xlCellTypeFormulas,
                        Missing.Value);
                }
                catch (COMException)
                {
                    // this means there are no formulas
                    continue;
                }

                RemoveFormulasFromWorksheet(
                    workbook,
                    sheet,
                    shouldRemoveTalbeviaFormulasOnly,
                    formulasRange,
                    namedItemsWithFormulasHolder);
            }

            // Named items with formulas are removed only after every sheet is processed, because
            // the Talbevia-only check in the loop still consults them.
            namedItemsWithFormulasHolder.Value.RemoveNamedItemsWithFormulasFromWorkbook();

            // We need to reload the connections and options after removing formulas because we destroyed the worksheet they were stored in.
            var connectionsWorksheet = _workbookConnectionsManager.GetConnectionsWorksheet(workbook, createIfNotFound: false);
            // A copy without a connections worksheet has nothing to reload, so the method ends
            // here.
            if (connectionsWorksheet == null)
            {
                return;
            }

            connectionsWorksheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;
            _handleProcessCorruptedState.RunSilent(() => connectionsWorksheet.Delete());
            _workbookConnectionsManager.LoadConnectionsFromWorkbook(workbook);
            _workbookOptionsManager.LoadOptionsFromWorkbook(workbook);
        }

        private void RemoveFormulasFromWorksheet(
            Excel.Workbook workbook,
            Excel.Worksheet worksheet,
            bool shouldRemoveTalbeviaFormulasOnly,
            Excel.Range formulasRange,
            Lazy<NamedItemsWithFormulasHolder> namedItemsWithFormulasHolder)
        {
            // For each formula area, the formula matrix is rewritten in memory with values or
            // replacement formulas and written back in one assignment. Formulas that stay are
            // written back as their own text, a single-cell area gets a scalar instead of a 1x1
            // matrix, and an area with nothing to clear is not written at all.
            _handleProcessCorruptedState.Try(() =>
            {
                foreach (Excel.Range formulasRangeArea in formulasRange.Areas)
                {
                    // Value2 is roughly 10x faster than Formula2 - that is why using Formula2 once
                    var formulas = formulasRangeArea.GetFormula2AsMatrix();
                    var values = formulasRangeArea.GetValue2AsMatrix();
                    // Cells already filled from a legacy array formula are recorded here so later
                    // cells of the same array are not handled again.
                    var cellCoordinatesToSkip = new HashSet<(int Row, int Column)>();
                    var isThereAnyFormulaToRemove = false;

                    // Indices are 1-based, matching the matrices read from Excel.
                    formulas.EnumerateIndices((row, column) =>
                    {
                        if (cellCoordinatesToSkip.Contains((row, column)))
                        {
                            return;
                        }

                        var formula = (string)formulas[row, column];

                        // In Talbevia-only mode a formula is cleared when it calls a Talbevia
                        // function directly or uses a named item whose formula does; otherwise its
                        // text stays in the matrix unchanged.
                        var shouldClearFormula =
                            shouldRemoveTalbeviaFormulasOnly == false ||
                            _formulaHelper.ContainsTalbeviaFunction(formula) ||
                            namedItemsWithFormulasHolder.Value.ContainsTalbeviaFunction(formula);
                        if (shouldClearFormula == false)
                        {
                            return;
                        }

                        isThereAnyFormulaToRemove = true;

                        Excel.Range cell = formulasRangeArea.Cells[row, column];
                        var spillInfo = _getSpillInfo.Find(cell);

                        // A non-null spill info means the cell belongs to a dynamic array; that
                        // case is handled completely here and never reaches the array or
                        // plain-value handling.
                        var isPartOfADynamicArrayFormula = spillInfo != null;
                        if (isPartOfADynamicArrayFormula)
                        {
                            var isPartOfADynamicArrayFormulaWithDependentCellsPivotsOrCharts =
                                DoesCellHaveDependentCellsPivotsOrCharts(workbook, spillInfo);
                            // With no pivot, chart sheet or formula depending on the spill, the
                            // spilled values are copied onto the spilling range of this worksheet
                            // and the parent cell gets a plain value; otherwise the formula is
                            // replaced by what RemoveDynamicArrayFormula returns.
                            if (isPartOfADynamicArrayFormulaWithDependentCellsPivotsOrCharts == false)
                            {
                                Excel.Range targetRange = worksheet.Range[spillInfo.SpillingToRange.Address[Missing.Value, Missing.Value, Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value]];
                                CopySpillingRangeService.Copy(spillInfo, targetRange);
                                formulas[row, column] = CopySpillingRangeService.CopyCellValuePreservingFormatting(spillInfo.SpillParent.Value2);
                            }
                            else
                            {
                                var replacementFormula = _copySpillingRange.RemoveDynamicArrayFormula(workbook, spillInfo);
                                formulas[row, column] = replacementFormula;
                            }

                            return;
                        }

                        // Legacy array formulas are read as one block through CurrentArray instead
                        // of cell by cell.
                        var isPartOfLegacyCseArray = cell.HasArray == true;

                        if (isPartOfLegacyCseArray)
                        {
                            object[,] value = cell.CurrentArray.GetValue2AsMatrix();

                            value.EnumerateIndices((rowIndex, columnIndex) =>
                            {
                                // The block is placed relative to the current cell, taken as its
                                // top-left corner. For a 2x2 array met at area position (3,2),
                                // element (2,1) goes to (4,2), and all four positions are marked
                                // to be skipped.
                                var iCell = row + rowIndex - 1;
                                var jCell = column + columnIndex - 1;
                                formulas[iCell, jCell] = value[rowIndex, columnIndex];
                                cellCoordinatesToSkip.Add((iCell, jCell));
                            });

                            return;
                        }

                        // Plain formulas are replaced by their computed value from the Value2
                        // matrix read before the loop.
                        var cellValue = values[row, column];
                        var numberValueWithFormattingPreserved = GetCellValueWithFormattingPreserved(cellValue, cell);

                        // A numeric result is written as an array-constant formula in invariant
                        // culture, so 1.5 becomes ={1.5} regardless of the local decimal
                        // separator; anything else is written as it is.
                        formulas[row, column] = numberValueWithFormattingPreserved.IsNumber()
                            ? FormattableString.Invariant($"={{{numberValueWithFormattingPreserved}}}")
                            : numberValueWithFormattingPreserved;
                    });

                    // Assigning to Formula2 was 2-3x faster than manually removing the formula from each individual cell.
                    if (isThereAnyFormulaToRemove)
                    {
                        ((dynamic)formulasRangeArea).Formula2 = formulas.Length > 1 ? formulas : formulas[1, 1];
                    }
                }
            });
        }

        private bool DoesCellHaveDependentCellsPivotsOrCharts(Excel.Workbook workbook, SpillInfo spillInfo)
        {
            // Three checks run in order: a pivot cache whose source matches the spilling range, a
            // series on a chart sheet whose values or category values match it, and finally
            // formulas found by tracing dependents. Workbook.Charts holds chart sheets only.
            Excel.Range spillingRange = spillInfo.SpillingToRange;

            foreach (Excel.PivotCache pivotCache in workbook.PivotCaches())
            {
                var pivotSourceRanges = FindPivotSourceRanges(workbook, spillingRange, pivotCache);
                var referencesSpillingRange = pivotSourceRanges.Any(x => AreRangesEquivalent(spillingRange, x));
                if (referencesSpillingRange)
                {
                    return true;
                }
            }

            foreach (Excel.Chart chart in workbook.Charts)
            {
                foreach (dynamic series in chart.SeriesCollection(Missing.Value))
                {
                    Excel.Series dSeries = series;
                    {
                        if (dSeries.Values is Excel.Range valuesRange &&
                            AreRangesEquivalent(spillingRange, valuesRange))
                        {
                            return true;
                        }

                        if (dSeries.XValues is Excel.Range xValuesRange &&
                            AreRangesEquivalent(spillingRange, xValuesRange))
                        {
                            return true;
                        }
                    }
                }
            }

            // Look in formulas
            return DoAnyCellsDependOnSpillRange(spillInfo.SpillParent);
        }

        private bool AreRangesEquivalent(Excel.Range spillingRange, Excel.Range rangeToTest)
        {
            // Equivalence means the same cell count plus any overlap: A1:A5 against A2:A6 counts
            // as equivalent, while A1:A5 against B1:B5 does not, because those two ranges never
            // intersect.
            return spillingRange.Count == rangeToTest.Count && DoRangesIntersect(spillingRange, rangeToTest);
        }

        private static bool DoAnyCellsDependOnSpillRange(Excel.Range spillParent)
        {
            // A dependent counts when its formula contains '#', as in a spill reference such as
            // A1#; a multi-cell dependent is checked cell by cell through its formula array.
            return EnumerateDependents(spillParent).Take(_maxDependentsToProcess).Any(
                x =>
                {
                    if (x.Count > 1)
                    {
                        dynamic formulaArray = x.Formula;
                        return ((object[,])formulaArray).Cast<string>().Any(s => s.Contains("#"));
                    }

                    dynamic formulaString = x.Formula;
                    return ((string)formulaString).Contains("#");
                });
        }

        private static IEnumerable<Excel.Range> EnumerateDependents(Excel.Range sourceRange)
        {
            try
            {
                // ShowDependents(false) draws one level of dependent arrows from the source, which
                // NavigateArrow then walks: the outer index selects an arrow and the inner level a
                // link on it.
                sourceRange.ShowDependents(false);
                // The source's own sheet-qualified address is the end marker: landing back on it
                // ends the inner loop, and when the inner loop ended that way the outer loop stops
                // too.
                var initialDependent = $"{sourceRange.Worksheet.Name}!{sourceRange.AddressA1()}";
                for (var dependentIndex = 1; ; dependentIndex++)
                {
                    string? currentDependent = null;
                    for (var level = 1; ; level++)
                    {
                        Excel.Range dependent;
                        try
                        {
                            dependent = sourceRange.NavigateArrow(false, dependentIndex, level);
                            currentDependent = $"{dependent.Worksheet.Name}!{dependent.AddressA1()}";
                            if (initialDependent == currentDependent)
                            {
                                break;
                            }
                        }
                        catch (COMException comException)
                        {
                            // A COMException whose message mentions NavigateArrow ends the current
                            // arrow; any other COM error propagates to the caller.
                            if (comException.Message.Contains("NavigateArrow"))
                            {
                                break;
                            }

                            throw;
                        }

                        yield return dependent;
                    }

                    if (initialDependent == currentDependent)
                    {
                        break;
                    }
                }
            }
            finally
            {
                // This also runs when the enumerator is disposed, so stopping early through Take
                // or Any still removes the drawn arrows.
                sourceRange.Worksheet.ClearArrows();
            }
        }

        private Excel.Range[] FindPivotSourceRanges(Excel.Workbook workbook, Excel.Range cell, Excel.PivotCache pivotCache)
        {
            // Pivot caches without a source range reference contribute no ranges.
            var pivotTableSource = pivotCache.FindSourceRangeReference();
            if (pivotTableSource == null)
            {
                return Array.Empty<Excel.Range>();
            }

            var (_, sheetFromReference, addressFromReference) = _getReferenceComponents.Get(pivotTableSource);

            var cellWorksheet = cell.Worksheet;
            var cellWorksheetName = cellWorksheet.Name;
            // A named source is resolved through its workbook-scoped name, and only those parts of
            // its RefersTo that end with '#' and lie on the spilling cell's sheet become ranges.
            if (_fixPivotTableSourceRangeReferences.IsNamedRangeReference(addressFromReference))
            {
                // All source ranges are workbook-dependent. We don't need to check for
                // worksheet-dependent ranges very thoroughly because most likely
                // they will refer to a range on the same sheet, or if
                // they refer to exclusively another sheet, they will fail the intersecting check.

                var namedRangeRefersTo = (_findName.FindSingleWorkbookScoped(workbook, addressFromReference)?.RefersTo) as string;
                // A name that is missing, or whose RefersTo is not a string, yields no ranges.
                if (namedRangeRefersTo == null)
                {
                    return Array.Empty<Excel.Range>();
                }

                // For =Data!$B$2#, the leading '=' is trimmed and the single part Data!$B$2# is
                // kept only if the spill is on sheet Data, then resolved there as $B$2#.
                var transformed = namedRangeRefersTo
                    .TrimStart('=')
                    .Split(':')
                    .Where(x => x.EndsWith("#"))
                    .Select(address => _getReferenceComponents.Get(address))
                    .Where(components => components.WorksheetName == cellWorksheetName)
                    .Select(components => _fixPivotTableSourceRangeReferences.ConvertFormulaToA1StyleIfNeeded(components.UnqualifiedReference))
                    .Select(a1Formula => cellWorksheet.Range[a1Formula])
                    .ToArray();

                return transformed;
            }

            // An unqualified address is resolved on the spilling cell's sheet; a named sheet that
            // cannot be found yields no ranges.
            var sheet = sheetFromReference == null
                ? cell.Worksheet
                : _findWorksheet.Find(workbook, sheetFromReference);

            if (sheet == null)
            {
                return Array.Empty<Excel.Range>();
            }

            var a1Formula = _fixPivotTableSourceRangeReferences.ConvertFormulaToA1StyleIfNeeded(addressFromReference);

            // An address Excel rejects also yields no ranges, so a pivot source that cannot be
            // resolved never stops the check.
            try
            {
                return new[] { sheet.Range[a1Formula] };
            }
            catch (COMException)
            {
                return Array.Empty<Excel.Range>();
            }
        }

        private bool DoRangesIntersect(Excel.Range first, Excel.Range second)
        {
            try
            {
                // A null intersection and a COMException both count as not intersecting.
                var intersection = _getRangeIntersection.GetIntersection(first, second);
                if (intersection != null)
                {
                    return true;
                }
            }
            catch (COMException)
            {
                // If one of the items is a string, it throws
            }

            return false;
        }

        private static object GetCellValueWithFormattingPreserved(object cellValue, Excel.Range cell)
        {
            // Error values are replaced by the text the cell displays, such as #N/A. Values the
            // helper classes as numbers or periods stored as text, or as formula text, get a
            // leading apostrophe so they stay literal text when written back through Formula2.
            // Whitespace-only strings become empty, and everything else is returned unchanged.
            if (cellValue.IsError() == false)
            {
                return cellValue.IsNumberOrPeriodStoredAsTextOrFormulaText()
                    ? $"'{cellValue}"
                    : cellValue is string text && string.IsNullOrWhiteSpace(text)
                        ? string.Empty
                        : cellValue;
            }
            else
            {
                return cell.Text;
            }
        }

        private static Excel.XlFileFormat GetXlfileFormat(string extension)
        {
            // The match is exact and case-sensitive, so .XLSX throws
            // UnsupportedExcelFileFormatException just as .csv does; .xls maps to the legacy
            // binary format and .xlsb to the Excel 12 binary format.
            switch (extension)
            {
                case ".xls":
                    return Excel.XlFileFormat.xlWorkbookNormal;
                case ".xlsx":
                    return Excel.XlFileFormat.xlOpenXMLWorkbook;
                case ".xlsb":
                    return Excel.XlFileFormat.xlExcel12;
                case ".xlsm":
                    return Excel.XlFileFormat.xlOpenXMLWorkbookMacroEnabled;
                default:
                    throw new UnsupportedExcelFileFormatException(extension);
            }
        }

        private static bool TabsContainListObjects(Excel.Workbook workbook, IReadOnlyCollection<string> tabsToInclude)
        {
            // Only worksheets are scanned, so chart sheets never count, and names are matched
            // ignoring case in the current culture, as in the tab validation.
            foreach (Excel.Worksheet worksheet in workbook.Worksheets)
            {
                if (tabsToInclude.Contains(worksheet.Name, StringComparer.CurrentCultureIgnoreCase) && worksheet.ListObjects.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
