/*
 * Lifts the workbook's structure protection and then, through a caller-supplied factory, each
 * worksheet's protection, so report code can edit a protected workbook; disposing the scope puts
 * everything back. The constructor must run on the main thread. It unprotects the structure first
 * when that was set, then builds one worksheet scope per sheet. Disposal awaits each worksheet
 * scope in creation order, and only afterwards re-protects the structure with whichever password
 * finally worked.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using WB = Microsoft.Office.Interop.Excel.Workbook;

namespace Talbevia.Reports.ExcelInterop
{
    public class UnprotectWorkbookAndWorksheetsScope : ManagedAsyncDisposableBase, IUnprotectWorkbookAndWorksheetsScope
    {
        private readonly WB _workbook;
        /// <summary>
        /// Captured before any change, so disposal re-protects only workbooks that were protected
        /// on entry.
        /// </summary>
        private readonly bool _isWorkbookStructureProtected;
        /// <summary>
        /// Not readonly because a prompted password replaces it, and that value is the one used to
        /// re-protect the structure.
        /// </summary>
        private string _workbookPassword;
        public bool WasOriginallyProtected { get; }
        private readonly ICollection<IUnprotectWorksheetScope> _unprotectWorksheetScopes =
            new List<IUnprotectWorksheetScope>();

        public UnprotectWorkbookAndWorksheetsScope(
            IMainThreadAssert mainThreadAssert,
            Func<Worksheet, IUnprotectWorksheetScope> unprotectWorksheetScopeFactory, object workbook,
            string workbookPassword)
        {
            mainThreadAssert.EnsureThreadIsMain();
            _workbook = (WB)workbook;

            _isWorkbookStructureProtected = _workbook.ProtectStructure;
            _workbookPassword = workbookPassword;

            if (_isWorkbookStructureProtected)
            {
                WasOriginallyProtected = true;
                TryUnprotect();
            }
            
            try
            {
                // The structure is already unprotected at this point; a factory call that throws
                // stops the loop with only the earlier sheets in the list, and only those are
                // restored.
                foreach (Worksheet worksheet in _workbook.Worksheets)
                {
                    _unprotectWorksheetScopes.Add(unprotectWorksheetScopeFactory(worksheet));
                }
            }
            catch
            {
                // No scope reaches the caller, so sheets and workbook are put back here.
                _ = OnDisposeAsync();
                throw;
            }
        }

        /// <summary>
        /// Tries the given password first. On failure it asks the user once and retries, but only
        /// if Excel alerts are on. With DisplayAlerts false, or after the prompted password also
        /// fails, it throws, so at most two attempts are made.
        /// </summary>
        private void TryUnprotect(bool shouldPromptForPassword = false)
        {
            try
            {
                if (shouldPromptForPassword)
                {
                    _workbookPassword = Interaction.InputBox(
                        Resources.PasswordSpecifiedForProtectingWorkbookP0.Format(_workbook.Name),
                        Resources.UnprotectWorkbook);
                }

                _workbook.Unprotect(_workbookPassword);
            }
            catch (COMException)
            {
                if (_workbook.Application.DisplayAlerts && !shouldPromptForPassword)
                {
                    TryUnprotect(shouldPromptForPassword: true);
                }
                else
                {
                    throw new FailedToUnprotectWorkbookException();
                }
            }
        }
        
        protected override async Task OnDisposeAsync()
        {
            // Restore worksheet protections
            foreach (IUnprotectWorksheetScope unprotectWorksheetScope in _unprotectWorksheetScopes)
            {
                await unprotectWorksheetScope.DisposeAsync();
            }

            if (_isWorkbookStructureProtected)
            {
                _workbook.Protect(_workbookPassword);
            }
        }
    }
}
