/*
 * Opens the workbook at the given path and returns it.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop
{
public interface IOpenWorkbook
{
Workbook Open( string path );
}
}
