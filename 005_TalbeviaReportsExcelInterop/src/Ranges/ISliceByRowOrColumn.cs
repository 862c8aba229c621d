/*
 * Splits a Range into a sequence of row ranges or column ranges, as chosen by
 * RowsOrColumnsOrientation.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface ISliceByRowOrColumn
{
    IEnumerable<Range> Slice(Range range, RowsOrColumnsOrientation orientation);
}

public enum RowsOrColumnsOrientation
{
    Rows,
    Columns
}
