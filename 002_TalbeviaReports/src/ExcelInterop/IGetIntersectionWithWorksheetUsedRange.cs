/*
 * Intersects a range with its worksheet's used range and returns the overlap.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetIntersectionWithWorksheetUsedRange
{
Range Get( Range range );
}
}
