/*
 * Read-only access to the Range of the currently active cell in Excel.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
    public interface IGetExcelActiveCell
    {
        Range ActiveCell { get; }
    }
}
