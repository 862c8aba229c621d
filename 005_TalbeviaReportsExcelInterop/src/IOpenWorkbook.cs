/*
 * Opens the workbook file at the given path and returns its Workbook.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IOpenWorkbook
{
    Workbook Open(string path);
}
