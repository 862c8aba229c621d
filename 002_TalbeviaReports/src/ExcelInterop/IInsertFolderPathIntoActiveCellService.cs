/*
 * Parameterless command that inserts a folder path into the active cell.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IInsertFolderPathIntoActiveCellService
{
void Insert( );
}
}
