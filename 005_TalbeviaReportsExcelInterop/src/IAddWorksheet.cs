/*
 * Adds named worksheets either to an implicit workbook or to an explicit Workbook; the second
 * overload sets visibility to xlSheetVisible unless told otherwise.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IAddWorksheet
{
    Worksheet Add(string worksheetName);

    Worksheet AddToWorkbook(
        Workbook workbook,
        string worksheetName,
        XlSheetVisibility sheetVisibility = XlSheetVisibility.xlSheetVisible);
}
