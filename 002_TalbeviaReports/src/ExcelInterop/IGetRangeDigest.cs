/*
 * Returns a nullable integer digest for a range, so null is a possible result.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetRangeDigest
{
int? GetRangeDigest( Range range );
}
}
