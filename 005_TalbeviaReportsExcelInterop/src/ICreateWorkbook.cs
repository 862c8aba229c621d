/*
 * Creates a workbook and returns a Worksheet that carries the given initial name.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface ICreateWorkbook
{
    Worksheet Create(string initialWorksheetName);
}
