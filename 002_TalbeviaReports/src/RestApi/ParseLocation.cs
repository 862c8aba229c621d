/*
 * Converts an absolute Location URI to the path after its entity endpoint and version segments.
 */
using System;
using System.Linq;

namespace Talbevia.Reports.RestApi
{
    public class ParseLocation : IParseLocation
    {
        public string RemoveBasePathParts(string location)
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }

            var pieces = location.Split('/');
            // The last "entity" segment is used, compared case-insensitively.
            var index = Array.FindLastIndex(pieces, p => p.Equals("entity", StringComparison.OrdinalIgnoreCase));
            if (index == -1)
            {
                throw new Exception("Invalid location uri received. '/entity/' was not found");
            }

            // Skips "entity" and the next two segments. Example: "/site/entity/Default/v1/Items/5"
            // gives "/Items/5". With fewer segments the result is "/".
            return "/" + string.Join("/", pieces.Skip(index + 3));
        }
    }
}
