/*
 * Returns the intersection of two ranges as a Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetRangeIntersection
{
Range GetIntersection( Range first , Range second );
}
}
