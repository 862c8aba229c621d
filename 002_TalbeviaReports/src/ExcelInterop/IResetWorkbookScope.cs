/*
 * Resets the scope associated with a workbook identified by name.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IResetWorkbookScope
{
void ResetWorkbookScope( string workbookName );
}
}
