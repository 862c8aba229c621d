/*
 * Finds the cells of a given XlCellType within a Range, in the way of Excel's SpecialCells.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IGetSpecialCells
{
    Range Find(Range range, XlCellType cellType);
}
