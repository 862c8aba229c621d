/*
 * Finds the cells of a given XlCellType within a range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
public interface IGetSpecialCells
{
Range Find( Range range , XlCellType cellType );
}
}
