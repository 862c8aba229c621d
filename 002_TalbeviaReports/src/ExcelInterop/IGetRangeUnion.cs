/*
 * Returns the union of two ranges as a Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetRangeUnion
{
Range GetUnion( Range first , Range second );
}
}
