/*
 * Write-only active workbook name, paired with the read-only IGetActiveWorkbookName.
 */
namespace Talbevia.Reports.ExcelInterop;

public interface ISetActiveWorkbookName
{
    string ActiveWorkbookName { set; }
}
