/*
 * Returns the address of a range as a string.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetRangeAddress
{
string GetAddress( Range range );
}
}
