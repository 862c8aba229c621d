/*
 * Re-runs every existing AutoFilter in a workbook: first each worksheet's own filter, then the
 * filter of each table (ListObject) on that sheet. Before each table filter it awaits a yield to
 * the macro context. A COM failure that specializes to NameNotFoundComException is rethrown with a
 * localized message naming the sheet and the filter range; other exceptions pass through
 * unchanged.
 */
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Cref;
using Talbevia.Reports.Core.ErrorHandling;
using System.Runtime.InteropServices;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Properties;
using Excel = Microsoft.Office.Interop.Excel;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// See also <see cref="IReapplyAllFilters"/>.
    /// </summary>
    public class ReapplyAllFiltersService : IReapplyAllFilters
    {
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly ISpecializeComException _specializeComException;

        public ReapplyAllFiltersService(ISwitchToMacroContext switchToMacroContext, ISpecializeComException specializeComException)
        {
            _switchToMacroContext = switchToMacroContext;
            _specializeComException = specializeComException;
        }

        public async Task ReapplyAsync(Workbook workbook)
        {
            foreach (Worksheet sheet in workbook.Worksheets)
            {
                TryApplyFilter(sheet.AutoFilter, sheet);

                foreach (ListObject listObject in sheet.ListObjects)
                {
                    await _switchToMacroContext.YieldAsync();
                    TryApplyFilter(listObject.AutoFilter, sheet);
                }
            }
        }

        private void TryApplyFilter(AutoFilter autoFilter, Worksheet sheet)
        {
            // Null means no filter is present on this sheet or table, so the call is skipped
            // rather than failing.
            if (autoFilter == null) return;
            try
            {
                autoFilter.ApplyFilter();
            }
            catch (COMException e) when (_specializeComException.Specialize(e) is NameNotFoundComException)
            {
                // Reached only when Specialize maps the error to NameNotFoundComException; the
                // when filter lets every other COMException propagate untouched, and the filter
                // range is written into the message in A1 form.
                throw new TalbeviaExceptionWithoutErrorDetails(
                    Resources.TalbeviaCouldNotReapplyAutoFilterOnWorksheetP0RangeP1.Format(
                        sheet.Name,
                        autoFilter.Range.AddressA1()
                    ),
                    e
                );
            }
        }
    }
}
