/*
 * Re-runs the existing filters on every worksheet of a workbook so that they reflect the current
 * data. For each sheet it yields to the macro context and gets an IUnprotectWorksheetScope from
 * the factory. It then applies the sheet's AutoFilter and each table's AutoFilter, and disposes
 * the scope before moving to the next sheet.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class ReapplyAllFiltersService : IReapplyAllFilters
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly Func<Worksheet, IUnprotectWorksheetScope> _unprotectWorksheetScopeFactory;

        public ReapplyAllFiltersService(
            ISwitchToMacroContext switchToMacroContext,
            Func<Worksheet, IUnprotectWorksheetScope> unprotectWorksheetScopeFactory)
        {
            _switchToMacroContext = switchToMacroContext;
            _unprotectWorksheetScopeFactory = unprotectWorksheetScopeFactory;
        }

        public async Task ReapplyAsync(Workbook workbook)
        {
            await _switchToMacroContext.YieldAsync();

            foreach (Worksheet sheet in workbook.Worksheets)
            {
                await _switchToMacroContext.YieldAsync();
                // The factory is called once per sheet, so each scope is held only while that
                // sheet's filters are reapplied.
                IUnprotectWorksheetScope? unprotectWorksheetScope =
                    _unprotectWorksheetScopeFactory(sheet);

                try
                {
                    sheet.AutoFilter?.ApplyFilter();

                    // A table carries its own AutoFilter, separate from the sheet's, so each
                    // ListObject is applied on its own with a yield before it.
                    foreach (ListObject listObject in sheet.ListObjects)
                    {
                        await _switchToMacroContext.YieldAsync();
                        listObject.AutoFilter?.ApplyFilter();
                    }
                }
                finally
                {
                    // The finally block disposes the scope even when ApplyFilter throws; a null
                    // scope is skipped.
                    if (unprotectWorksheetScope != null)
                    {
                        await unprotectWorksheetScope.DisposeAsync();
                    }
                }
            }
        }
    }
}
