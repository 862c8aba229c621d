/*
 * Makes every row and column of a worksheet visible again. It selects all cells and clears the
 * Hidden flag on the entire rows and columns of that selection. It must run on the main thread.
 * The work is wrapped in a long-operation scope and a selection-restore scope, both disposed
 * asynchronously when the method ends.
 */
namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    using System;
    using System.Threading.Tasks;
    using Office = Microsoft.Office.Interop.Excel;
    using Talbevia.Reports.Util.Concurrency;

    public class UnhideAllRowsAndColumnsOnWorksheetService : IUnhideAllRowsAndColumnsOnWorksheet
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly Func<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScopeFactory;
        private readonly Func<IRestoreExcelSelectionScope> _restoreExcelSelectionScopeFactory;

        public UnhideAllRowsAndColumnsOnWorksheetService(
            IGetExcelApplication getExcelApplication,
            IMainThreadAssert mainThreadAssert,
            Func<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory,
            Func<IRestoreExcelSelectionScope> restoreExcelSelectionScopeFactory)
        {
            _getExcelApplication = getExcelApplication;
            _mainThreadAssert = mainThreadAssert;
            _indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
            _restoreExcelSelectionScopeFactory = restoreExcelSelectionScopeFactory;
        }

        public async Task UnhideAllOnWorksheetAsync(Office.Worksheet worksheet)
        {
            // Checked first, before any Excel object is touched.
            _mainThreadAssert.EnsureThreadIsMain();

            await using var _ = _indicateLongExcelOperationScopeFactory.Invoke();

            // await using disposes in reverse order, so the selection is restored before the
            // long-operation scope ends.
            await using var ___ = _restoreExcelSelectionScopeFactory.Invoke();

            // The hidden flags are cleared through Application.Selection below, so all cells must
            // be selected first.
            worksheet.Cells.Select();

            var excelApplication = _getExcelApplication.Application;

            // Rows and columns are unhidden in two separate steps.
            excelApplication.Selection.EntireRow.Hidden = false;
            excelApplication.Selection.EntireColumn.Hidden = false;
        }
    }
}
