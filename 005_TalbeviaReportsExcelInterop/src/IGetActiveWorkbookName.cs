/*
 * Read-only active workbook name; ISetActiveWorkbookName declares the matching write-only setter.
 */
namespace Talbevia.Reports.ExcelInterop;

public interface IGetActiveWorkbookName
{
    string ActiveWorkbookName { get; }
}
