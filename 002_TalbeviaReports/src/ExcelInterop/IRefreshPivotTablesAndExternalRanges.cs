/*
 * Refreshes pivot tables and external ranges of a workbook identified by name.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IRefreshPivotTablesAndExternalRanges
{
void Refresh( string workbookName );
}
}
