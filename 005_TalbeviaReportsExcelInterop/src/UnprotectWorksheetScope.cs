/*
 * Removes one worksheet's content protection for the lifetime of the object and restores it on
 * disposal with the same password and permission flags. The constructor checks the main thread and
 * keeps the sheet's Protection object only when the contents are protected, then unprotects. A
 * null protection turns disposal into a no-op. Disposal yields to the macro context before calling
 * Protect.
 */
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using static Microsoft.VisualBasic.Interaction;
using Type = System.Type;
using WS = Microsoft.Office.Interop.Excel.Worksheet;

namespace Talbevia.Reports.ExcelInterop
{
    public class UnprotectWorksheetScope : ManagedAsyncDisposableBase, IUnprotectWorksheetScope
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly WS _worksheet;
        private readonly Protection _protection;
        private string _worksheetPassword;

        public UnprotectWorksheetScope(
            IMainThreadAssert mainThreadAssert,
            ISwitchToMacroContext switchToMacroContext, WS worksheet)
        {
            _mainThreadAssert = mainThreadAssert;
            _switchToMacroContext = switchToMacroContext;
            _worksheet = worksheet;

            _mainThreadAssert.EnsureThreadIsMain();
            
            // Sheets whose contents are not protected keep null here, which skips both
            // unprotecting and re-protecting.
            _protection = _worksheet.ProtectContents ? _worksheet.Protection : null;

            if (_protection != null)
            {
                TryUnprotect();
            }
        }

        private void TryUnprotect(bool shouldPromptForPassword = false)
        {
            string worksheetName = _worksheet.Name;

            try
            {
                if (shouldPromptForPassword)
                {
                    _worksheetPassword = InputBox(
                        Resources.PasswordSpecifiedForProtectingWorksheetP0InWorkbookP1.Format(worksheetName,
                            ((dynamic)_worksheet.Parent).Name as string),
                        Resources.UnprotectWorksheetP0.Format(worksheetName));
                }

                // No password is known on the first attempt, so a single apostrophe is passed. If
                // that fails and alerts are on, the user is prompted once and the typed password
                // is stored for disposal.
                _worksheet.Unprotect(_worksheetPassword ?? "'");
            }
            catch (COMException)
            {
                if (_worksheet.Application.DisplayAlerts && !shouldPromptForPassword)
                {
                    TryUnprotect(shouldPromptForPassword: true);
                }
                else
                {
                    throw new FailedToUnprotectWorksheetException(worksheetName);
                }
            }
        }

        protected override async Task OnDisposeAsync()
        {
            if (_protection == null)
            {
                return;
            }

            // Protect runs only after this yield completes.
            await _switchToMacroContext.YieldAsync();

            // Re-applies drawing objects, contents and scenarios protection and leaves
            // UserInterfaceOnly unspecified. Each Allow flag is read from the Protection object
            // kept at construction. A sheet that never needed a prompt is re-protected with a null
            // password.
            _worksheet.Protect(_worksheetPassword, true, true, true, Type.Missing,
                _protection.AllowFormattingCells,
                _protection.AllowFormattingColumns, _protection.AllowFormattingRows,
                _protection.AllowInsertingColumns, _protection.AllowInsertingRows,
                _protection.AllowInsertingHyperlinks, _protection.AllowDeletingColumns,
                _protection.AllowDeletingRows, _protection.AllowSorting, _protection.AllowFiltering,
                _protection.AllowUsingPivotTables);
        }
    }
}
