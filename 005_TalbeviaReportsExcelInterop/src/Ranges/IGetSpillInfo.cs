/*
 * Returns a SpillInfo that describes dynamic-array spilling for the given Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IGetSpillInfo
{
    SpillInfo Find(Range range);
}
