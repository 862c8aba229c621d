/*
 * Computes an integer digest of a Range; the nullable result allows for no digest.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetRangeDigest
    {
        int? GetRangeDigest(Range range);
    }
}
