/*
 * A single parameterless Insert call that writes a folder path into the active cell.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface IInsertFolderPathIntoActiveCellService
    {
        void Insert();
    }
}
