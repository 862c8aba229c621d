using System.Collections.Concurrent;
using System.Drawing;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ExcelUi
{
    /// <summary>
    /// Reads icons from the resources under "RibbonIcon" + control id, e.g. "RibbonIconRefresh1";
    /// when that is missing, under the id without its trailing ordinal digits ("RibbonIconRefresh"),
    /// so numbered copies of one button share an icon.
    /// </summary>
    public class RibbonIconProvider : IRibbonIconProvider
    {
        public const string ResourceKeyPrefix = "RibbonIcon";

        private readonly ConcurrentDictionary<string, Bitmap> _iconsByControlId = new ConcurrentDictionary<string, Bitmap>();

        public Bitmap GetIcon(string controlId)
        {
            if (string.IsNullOrEmpty(controlId))
                return null;

            // Loaded once per id; Excel asks again on every ribbon invalidation.
            return _iconsByControlId.GetOrAdd(controlId, Load);
        }

        private static Bitmap Load(string controlId)
        {
            return Find(controlId) ?? Find(controlId.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9'));
        }

        private static Bitmap Find(string id)
        {
            if (id.Length == 0)
                return null;

            return Resources.ResourceManager.GetObject(ResourceKeyPrefix + id, Resources.Culture) as Bitmap;
        }
    }
}
