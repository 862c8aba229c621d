/*
 * Puts Excel into a busy state for a long operation and restores it on asynchronous disposal. The
 * constructor must run on the main thread. It opens a sheet-unselection scope, records screen
 * updating, interactivity, cursor and event settings, and changes only those not already in the
 * busy state. Disposal switches to the macro context, may reactivate the workbook set through
 * WorkbookToActivate, and writes back the recorded settings, all before the unselection scope is
 * disposed.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.Core.ResourceManagement;
using Application = Microsoft.Office.Interop.Excel.Application;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using XlMousePointer = Microsoft.Office.Interop.Excel.XlMousePointer;
namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// When disposed, restores Excel UI state as prevail before the instance was initialized
    /// </summary>
    public class IndicateLongExcelOperationScope: 
        ManagedAsyncDisposableBase,
        IIndicateLongExcelOperationScope
    {
        /// <summary>
        /// These values are read in the constructor. Disposal uses them both to tell what was
        /// changed and to know what to write back.
        /// </summary>
        private readonly bool _oldScreenUpdating;
        private readonly bool _oldInteractive;
        private readonly bool _oldEnableEvents;
        private readonly XlMousePointer _oldCursorType;

        private readonly IGetExcelApplication _getExcelApplication;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IIsWorkbookOpen _isWorkbookOpen;
        private readonly IActivate _activate;

        private readonly ITemporarilyUnselectSelectedSheetsScope _temporarilyUnselectSelectedSheetsScope;
        
        private Workbook? _workbookToActivate;
        public Workbook? WorkbookToActivate
        {
            private get => _workbookToActivate;
            set
            {
                _workbookToActivate = value;
                // The name is captured when the property is assigned, so the open check during
                // disposal can look the workbook up by name. Assigning null clears both.
                _workbookToActivateName = value?.Name;
            }
        }

        private string? _workbookToActivateName;

        public IndicateLongExcelOperationScope(
            IGetExcelApplication getExcelApplication,
            IMainThreadAssert mainThreadAssert,
            ISwitchToMacroContext switchToMacroContext,
            Func<ITemporarilyUnselectSelectedSheetsScope> temporarilyUnselectSelectedSheetsScopeFactory,
            IIsWorkbookOpen isWorkbookOpen,
            IActivate activate,
            bool shouldDisableEvents = true)
        {
            mainThreadAssert.EnsureThreadIsMain();
            
            _getExcelApplication = getExcelApplication;
            _switchToMacroContext = switchToMacroContext;
            _isWorkbookOpen = isWorkbookOpen;
            _activate = activate;
            
            // The scope is created here, so it spans the whole operation. It is disposed at the
            // end of the using block in OnDisposeAsync, after the settings have been restored.
            _temporarilyUnselectSelectedSheetsScope = temporarilyUnselectSelectedSheetsScopeFactory.Invoke();
            
            Application excelApplication = _getExcelApplication.Application;
            
            _oldScreenUpdating = excelApplication.ScreenUpdating;
            _oldCursorType = excelApplication.Cursor;
            _oldInteractive = excelApplication.Interactive;
            _oldEnableEvents = excelApplication.EnableEvents;
            
            if (_oldScreenUpdating)
                excelApplication.ScreenUpdating = false;
            if (_oldInteractive)
                excelApplication.Interactive = false;
            // If the cursor was already xlWait, it is left alone here and, by the matching test in
            // OnDisposeAsync, is not reset either.
            if (_oldCursorType != XlMousePointer.xlWait)
                excelApplication.Cursor = XlMousePointer.xlWait;
            if (_oldEnableEvents && shouldDisableEvents)
                excelApplication.EnableEvents = false;
        }

        protected override async Task OnDisposeAsync()
        {
            // All restoration runs inside the macro context.
            await _switchToMacroContext.YieldAsync();

            using (_temporarilyUnselectSelectedSheetsScope)
            {
                // Activation sits inside try so that the finally block still restores Excel's
                // settings if activation throws.
                try
                {
                    // The workbook is activated only if it is still open, checked by the captured
                    // name, because the user may have closed it during the operation.
                    if (_workbookToActivate != null && _workbookToActivateName != null &&
                        _isWorkbookOpen.IsOpen(_workbookToActivateName))
                    {
                        _activate.TryActivate(_workbookToActivate);
                    }
                }
                finally
                {
                    // Only what the constructor changed is written back.
                    Application excelApplication = _getExcelApplication.Application;
                    if (_oldScreenUpdating)
                        excelApplication.ScreenUpdating = _oldScreenUpdating;
                    if (_oldInteractive)
                        excelApplication.Interactive = _oldInteractive;
                    if (_oldCursorType != XlMousePointer.xlWait)
                        excelApplication.Cursor = _oldCursorType;
                    // Unlike the other settings, EnableEvents is written back whatever its old
                    // value. When shouldDisableEvents was false, this simply stores the unchanged
                    // value again.
                    excelApplication.EnableEvents = _oldEnableEvents;
                }
            }
        }
    }
}
