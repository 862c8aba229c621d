/*
 * Gets the active Workbook through both a Find method and a Get method.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IGetActiveWorkbook
{
    Workbook FindActiveWorkbook();

    Workbook GetActiveWorkbook();
}
