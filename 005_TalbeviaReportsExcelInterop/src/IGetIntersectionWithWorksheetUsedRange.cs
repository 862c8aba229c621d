/*
 * Intersects a Range with the used range of its worksheet and returns the resulting Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetIntersectionWithWorksheetUsedRange
    {
        Range Get(Range range);
    }
}
