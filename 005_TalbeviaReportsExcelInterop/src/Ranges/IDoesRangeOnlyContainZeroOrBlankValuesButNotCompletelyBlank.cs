/*
 * True when a Range holds only zeros or blanks but is not entirely blank.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IDoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank
{
    bool DoesSatisfy(Range range);
}
