/*
 * Finds an open Workbook by its name and returns that single Workbook.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IFindWorkbook
{
    Workbook FindByName(string workbookName);
}
