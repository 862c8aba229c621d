/*
 * Checks by name whether a workbook is open and returns a plain bool.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface IIsWorkbookOpen
    {
        bool IsOpen(string workbookName);
    }
}
