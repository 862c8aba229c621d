/*
 * Read-only access to the Excel active cell as a Range.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetExcelActiveCell
{
Range ActiveCell { get; }
}
}
