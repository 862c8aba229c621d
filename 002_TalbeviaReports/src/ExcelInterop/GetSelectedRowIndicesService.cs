/*
 * Yields the worksheet row numbers covered by Excel's current selection, reading the selection on
 * the main thread.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    [ExcludeFromCodeCoverage]
    public class GetSelectedRowIndicesService : IGetSelectedRowIndices
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IMainThreadAssert _mainThreadAssert;

        public GetSelectedRowIndicesService(
            IGetExcelApplication getExcelApplication,
            IMainThreadAssert mainThreadAssert)
        {
            _getExcelApplication = getExcelApplication;
            _mainThreadAssert = mainThreadAssert;
        }

        public IEnumerable<int> SelectedRowIndices
        {
            get
            {
                _mainThreadAssert.EnsureThreadIsMain();

                // Assigning Selection to Range requires the selection to be cells; any other
                // selected object fails this runtime conversion.
                Range selection = _getExcelApplication.Application.Selection;

                // Each area is widened to whole rows, and each row number is yielded area by area.
                // Selecting A1:B2 and D5 yields 1, 2, 5, and overlapping areas repeat rows. The
                // sequence is lazy, so the per-area Rows reads happen when the caller enumerates
                // it, after the main-thread check has already run.
                return selection.EntireRow.Areas
                    .Cast<Range>()
                    .SelectMany(
                        area => area.Rows
                            .Cast<Range>(),
                        (area, row) => row.Row);
            }
        }
    }
}
