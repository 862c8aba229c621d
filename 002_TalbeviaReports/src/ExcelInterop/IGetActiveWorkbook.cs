/*
 * Find and Get accessors that each return the active Workbook.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IGetActiveWorkbook
{
Workbook FindActiveWorkbook( );
Workbook GetActiveWorkbook( );
}
}
