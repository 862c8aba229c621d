/*
 * Reports whether a path string is a WebDAV or SharePoint location.
 */
namespace Talbevia.Reports.Core.Filesystem
{
public interface IIsWebDavOrSharePointPath
{
bool IsWebDavOrSharePointPath( string path );
}
}
