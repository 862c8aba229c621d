/*
 * Boolean test of whether every cell of a Range holds a blank value.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IDoesRangeOnlyContainBlankValues
{
    bool DoesSatisfy(Range range);
}
