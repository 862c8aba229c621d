/*
 * Read side of the active workbook name; ISetActiveWorkbookName declares the setter.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IGetActiveWorkbookName
{
string ActiveWorkbookName { get; }
}
}
