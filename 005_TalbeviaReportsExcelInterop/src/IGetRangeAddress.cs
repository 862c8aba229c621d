/*
 * Turns a Range into its address string through a single GetAddress call.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetRangeAddress
    {
        string GetAddress(Range range);
    }
}
