using System;

namespace Talbevia.Reports.Core.Filesystem
{
    /// <summary>
    /// SharePoint and WebDAV locations are given as http or https addresses. The check is on the
    /// scheme only, so a malformed address such as "https://a b" still counts; callers validate
    /// the address separately.
    /// </summary>
    public class IsWebDavOrSharePointPathService : IIsWebDavOrSharePointPath
    {
        public bool IsWebDavOrSharePointPath(string path)
        {
            if (path == null)
            {
                return false;
            }

            var trimmedPath = path.TrimStart();

            return trimmedPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                   trimmedPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }
    }
}
