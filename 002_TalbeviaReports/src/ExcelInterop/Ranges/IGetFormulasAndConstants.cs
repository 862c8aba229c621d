/*
 * Finds the cells of a range that hold formulas or constants and returns them as a Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
public interface IGetFormulasAndConstants
{
Range Find( Range range );
}
}
