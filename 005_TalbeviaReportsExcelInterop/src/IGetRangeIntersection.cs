/*
 * Returns the Range where two given ranges intersect; it takes exactly two ranges.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetRangeIntersection
{
    Range GetIntersection(Range first, Range second);
}
