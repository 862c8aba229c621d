/*
 * Closes a Workbook, given also its file path and whether changes should be saved.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop;

public interface ICloseWorkbook
{
    void Close(
        Workbook workbook,
        string workbookFilePath,
        bool shouldSaveChanges);
}
