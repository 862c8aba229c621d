/*
 * Returns the cells of a Range that hold formulas or constants, as one Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IGetFormulasAndConstants
{
    Range Find(Range range);
}
