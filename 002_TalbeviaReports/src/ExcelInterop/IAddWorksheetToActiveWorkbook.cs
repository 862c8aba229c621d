/*
 * Adds a worksheet with the given name to the active workbook and returns it.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IAddWorksheetToActiveWorkbook
{
Worksheet AddNewWorksheetToActiveWorkbook( string worksheetName );
}
}
