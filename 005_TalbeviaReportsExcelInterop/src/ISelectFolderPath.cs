/*
 * Returns a folder path chosen through SelectFolderPath as a string.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public interface ISelectFolderPath
    {
        string SelectFolderPath();
    }
}
