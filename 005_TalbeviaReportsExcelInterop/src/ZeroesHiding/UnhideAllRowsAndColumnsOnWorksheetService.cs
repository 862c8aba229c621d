/*
 * Makes every row and column of a worksheet visible and then reapplies its AutoFilter. The method
 * opens three async-disposable scopes, for long-operation indication, manual calculation and
 * selection restore. They stay open for the whole body and are disposed in reverse order when it
 * exits. Unhiding is done through the application's Selection after all cells are selected.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class UnhideAllRowsAndColumnsOnWorksheetService : IUnhideAllRowsAndColumnsOnWorksheet
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IExcelScopeFactory<IIndicateLongExcelOperationScope> _indicateLongExcelOperationScopeFactory;
        private readonly IExcelScopeFactory<IManualExcelCalculationScope> _manualExcelCalculationScopeFactory;
        private readonly IExcelScopeFactory<IRestoreExcelSelectionScope> _restoreExcelSelectionScopeFactory;

        public UnhideAllRowsAndColumnsOnWorksheetService(
            IGetExcelApplication getExcelApplication,
            IExcelScopeFactory<IIndicateLongExcelOperationScope> indicateLongExcelOperationScopeFactory,
            IExcelScopeFactory<IManualExcelCalculationScope> manualExcelCalculationScopeFactory,
            IExcelScopeFactory<IRestoreExcelSelectionScope> restoreExcelSelectionScopeFactory)
        {
            _getExcelApplication = getExcelApplication;
            _indicateLongExcelOperationScopeFactory = indicateLongExcelOperationScopeFactory;
            _manualExcelCalculationScopeFactory = manualExcelCalculationScopeFactory;
            _restoreExcelSelectionScopeFactory = restoreExcelSelectionScopeFactory;
        }

        public async Task UnhideAllOnWorksheetAsync(Worksheet worksheet)
        {
            await using var _ = await _indicateLongExcelOperationScopeFactory.CreateAsync();
            await using var __ = await _manualExcelCalculationScopeFactory.CreateAsync();
            await using var ___ = await _restoreExcelSelectionScopeFactory.CreateAsync();

            // Selecting every cell makes Selection span the whole sheet, which changes the user's
            // selection inside the restore-selection scope.
            worksheet.Cells.Select();
            var application = _getExcelApplication.Application;
            application.Selection.EntireRow.Hidden = false;
            application.Selection.EntireColumn.Hidden = false;
            // Being dynamic, ApplyFilter is late-bound, and the null-conditional skips it when the
            // sheet has no AutoFilter. Reapplying hides again the rows that the filter excludes,
            // after the unhide above.
            dynamic autoFilterAreaFromSelection = application.Selection.Worksheet.AutoFilter;
            autoFilterAreaFromSelection?.ApplyFilter();
        }
    }
}
