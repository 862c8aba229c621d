/*
 * Unhides, across the whole sheet, every row or every column that the given range touches; any
 * orientation other than Rows is treated as columns.
 */
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Ranges;
using static Talbevia.Reports.ExcelInterop.Ranges.RowsOrColumnsOrientation;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class UnhideAllRowsOrColumnsService : IUnhideAllRowsOrColumns
    {
        public void Unhide(Range range, RowsOrColumnsOrientation orientation)
        {
            if (orientation == Rows)
                range.EntireRow.Hidden = false;
            else
                range.EntireColumn.Hidden = false;
        }
    }
}
