/*
 * Parameterless call that returns a selected folder path as a string.
 */
namespace Talbevia.Reports.Filesystem
{
public interface ISelectFolderPath
{
string SelectFolderPath( );
}
}
