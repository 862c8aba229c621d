/*
 * Returns the worksheet row numbers covered by the current Excel selection. The selection is
 * widened to entire rows, and rows from every area of a multi-area selection are flattened into
 * one array.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    [ExcludeFromCodeCoverage]
    public class GetSelectedRowIndicesService : IGetSelectedRowIndices
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IMainThreadAssert _mainThreadAssert;

        public GetSelectedRowIndicesService(IGetExcelApplication getExcelApplication, IMainThreadAssert mainThreadAssert)
        {
            _getExcelApplication = getExcelApplication;
            _mainThreadAssert = mainThreadAssert;
        }

        public IReadOnlyCollection<int> SelectedRowIndices
        {
            get
            {
                // Checked before any access to the Excel application object.
                _mainThreadAssert.EnsureThreadIsMain();
                // Rows come out in area order, then row order within each area. ToArray
                // materializes the result before it is returned.
                return ((Range)_getExcelApplication.Application.Selection).EntireRow.Areas.Cast<Range>()
                    .SelectMany(area => area.Rows.Cast<Range>(), (area, row) => row.Row).ToArray();
            }
        }
    }
}
