using System;
using System.Globalization;
using System.Resources;

namespace Talbevia.Reports.Core
{
    public static class ResourceManagerHelper
    {
        /// <summary>
        /// Looks the key up for the current UI culture. A key with no resource is returned as it is,
        /// so an untranslated label still shows something readable.
        /// </summary>
        public static string GetResource(ResourceManager resourceManager, string key)
        {
            if (resourceManager == null)
                throw new ArgumentNullException(nameof(resourceManager));

            if (string.IsNullOrEmpty(key))
                return key;

            return resourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }
}
