/*
 * Captures the cell range selected in Excel when the scope is created, and selects it again when
 * the scope is disposed, first yielding to the macro context.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class RestoreExcelSelectionScope : ManagedAsyncDisposableBase, IRestoreExcelSelectionScope
    {
        private readonly Range _previouslySelectedRange;
        private readonly Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext _switchToMacroContext;

        public RestoreExcelSelectionScope(Talbevia.Reports.ExcelInterop.Concurrency.IMainThreadAssert mainThreadAssert, IGetExcelApplication getExcelApplication, Talbevia.Reports.ExcelInterop.Concurrency.ISwitchToMacroContext switchToMacroContext)
        {
            // The main-thread check runs before Application.Selection is read, so a call from the
            // wrong thread fails before the COM read.
            mainThreadAssert.EnsureThreadIsMain();

            // Selection may not be a Range, for example when a chart is selected; then no
            // range is captured.
            _previouslySelectedRange = getExcelApplication.Application.Selection as Range;
            _switchToMacroContext = switchToMacroContext;
        }

        protected override async Task OnDisposeAsync()
        {
            // With no captured range, disposal does nothing and does not yield.
            if (_previouslySelectedRange != null)
            {
                await _switchToMacroContext.YieldAsync();

                _previouslySelectedRange.Select();
            }
        }
    }
}
