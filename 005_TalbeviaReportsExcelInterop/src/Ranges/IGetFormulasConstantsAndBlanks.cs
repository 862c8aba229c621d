/*
 * Returns the cells of a Range that hold formulas, constants or blanks, as one Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IGetFormulasConstantsAndBlanks
{
    Range Find(Range range);
}
