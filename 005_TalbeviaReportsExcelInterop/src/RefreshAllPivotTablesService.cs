/*
 * Refreshes every pivot table in a workbook, sheet by sheet. For each worksheet it first awaits an
 * unprotect scope from the factory, refreshes that sheet's pivot tables inside it, and disposes
 * the scope asynchronously before moving to the next sheet. The first refresh that fails with a
 * COMException stops the run and is rethrown with a localized message naming the pivot table and
 * sheet.
 */
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// See also <see cref="IRefreshAllPivotTables"/>.
    /// </summary>
    public class RefreshAllPivotTablesService : IRefreshAllPivotTables
    {
        private readonly IExcelScopeFactory<IUnprotectWorksheetScope, Excel.Worksheet> _unprotectWorksheetScopeFactory;

        public RefreshAllPivotTablesService(
            IExcelScopeFactory<IUnprotectWorksheetScope, Excel.Worksheet> unprotectWorksheetScopeFactory
        )
        {
            _unprotectWorksheetScopeFactory = unprotectWorksheetScopeFactory;
        }

        public async Task RefreshAsync(Excel.Workbook workbook)
        {
            foreach (Excel.Worksheet sheet in workbook.Worksheets)
            {
                // await using disposes the scope even when a refresh throws, so the sheet's scope
                // is closed before the exception leaves the method.
                await using (await _unprotectWorksheetScopeFactory.CreateAsync(sheet))
                {
                    // PivotTables() is called through the _Worksheet interface; without an index
                    // it returns the sheet's whole pivot table collection.
                    foreach (Excel.PivotTable pivotTable in ((Excel._Worksheet)sheet).PivotTables())
                    {
                        try
                        {
                            pivotTable.RefreshTable();
                        }
                        catch (COMException e)
                        {
                            // No specialization since failure can have too many causes.
                            throw new TalbeviaExceptionWithoutErrorDetails(
                                Resources.ProblemRefreshingPivotTableP0OnWorksheetP1.Format(pivotTable.Name, sheet.Name),
                                e
                            );
                        }
                    }
                }
            }
        }
    }
}
