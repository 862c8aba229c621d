/*
 * Remembers which sheet of a workbook is active when the scope is created, and reselects it when
 * the scope is disposed. The active sheet may be a worksheet or a chart sheet, so there is a typed
 * field for each and at most one is set. Disposal switches to the macro context, activates the
 * sheet's workbook through IActivate, then selects the sheet.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class RestoreActiveWorksheetScope : ManagedAsyncDisposableBase, IRestoreActiveWorksheetScope
    {
        private readonly Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext _switchToMacroContext;
        private readonly Microsoft.Office.Interop.Excel.Worksheet _worksheetToRestore;
        private readonly Microsoft.Office.Interop.Excel.Chart _chartSheetToRestore;
        private readonly IActivate _activate;

        public RestoreActiveWorksheetScope(object workbook, Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext switchToMacroContext, IActivate activate)
        {
            _switchToMacroContext = switchToMacroContext;
            _activate = activate;

            // If the active sheet is neither type, or there is none, both fields stay null and
            // disposal returns without yielding.
            object activeSheet = ((Microsoft.Office.Interop.Excel.Workbook) workbook).ActiveSheet;
            _worksheetToRestore = activeSheet as Microsoft.Office.Interop.Excel.Worksheet;
            _chartSheetToRestore = activeSheet as Microsoft.Office.Interop.Excel.Chart;
        }

        protected override async Task OnDisposeAsync()
        {
            if (_worksheetToRestore == null && _chartSheetToRestore == null)
            {
                return;
            }

            await _switchToMacroContext.YieldAsync();

            // The workbook comes from the remembered sheet's Parent, so that sheet's own workbook
            // is activated even if another one is active by now.
            var workbook = (Microsoft.Office.Interop.Excel.Workbook) (_worksheetToRestore?.Parent ?? _chartSheetToRestore?.Parent);

            if (workbook != null)
            {
                _activate.TryActivate(workbook);
            }
            
            _worksheetToRestore?.Select();
            _chartSheetToRestore?.Select();
        }
    }
}
