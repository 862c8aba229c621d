/*
 * Copies a worksheet, placing the duplicate before the original, and returns the new sheet.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface IDuplicateWorksheet
{
    Worksheet DuplicateBefore(Worksheet worksheet);
}
