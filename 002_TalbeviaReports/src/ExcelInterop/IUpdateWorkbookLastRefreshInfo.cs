/*
 * Updates the last-refresh information for the workbook identified by name.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IUpdateWorkbookLastRefreshInfo
{
void UpdateWorkbookLastRefreshInfo( string workbookName );
}
}
