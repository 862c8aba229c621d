/*
 * Returns a sanitized version of the given filename string.
 */
namespace Talbevia.Reports.Core.Filesystem
{
public interface ISanitizeFilename
{
string Sanitize( string filename );
}
}
