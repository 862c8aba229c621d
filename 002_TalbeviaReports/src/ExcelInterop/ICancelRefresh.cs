/*
 * Cancels a refresh for the workbook identified by name.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface ICancelRefresh
{
void CancelRefresh( string workbookName );
}
}
