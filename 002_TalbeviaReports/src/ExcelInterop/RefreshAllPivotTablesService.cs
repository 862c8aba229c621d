/*
 * Refreshes every pivot table in a workbook, one worksheet at a time. Each sheet starts with a
 * yield to the macro context and an IUnprotectWorksheetScope from the factory. The scope is
 * disposed in a finally block once that sheet's pivots have refreshed, or once a refresh throws.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class RefreshAllPivotTablesService : IRefreshAllPivotTables
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly Func<Worksheet, IUnprotectWorksheetScope> _unprotectWorksheetScopeFactory;

        public RefreshAllPivotTablesService(
            ISwitchToMacroContext switchToMacroContext,
            Func<Worksheet, IUnprotectWorksheetScope> unprotectWorksheetScopeFactory)
        {
            _switchToMacroContext = switchToMacroContext;
            _unprotectWorksheetScopeFactory = unprotectWorksheetScopeFactory;
        }

        public async Task RefreshAsync(Workbook workbook)
        {
            foreach (Worksheet sheet in workbook.Worksheets)
            {
                await _switchToMacroContext.YieldAsync();
                IUnprotectWorksheetScope? unprotectWorksheetScope =
                    _unprotectWorksheetScopeFactory(sheet);

                try
                {
                    // PivotTables(Type.Missing) returns the sheet's whole pivot collection. Pivots
                    // on the same sheet are refreshed back to back, with no yield between them.
                    foreach (PivotTable pivot in ((_Worksheet)sheet).PivotTables(Type.Missing))
                    {
                        pivot.RefreshTable();
                    }
                }
                finally
                {
                    // A null scope from the factory is skipped rather than disposed, and disposal
                    // is awaited before the next sheet starts.
                    if (unprotectWorksheetScope != null)
                    {
                        await unprotectWorksheetScope.DisposeAsync();
                    }
                }
            }
        }
    }
}
