using System;

namespace Talbevia.Reports.Core.Validation
{
    public static class Validate
    {
        /// <summary>
        /// Throws ArgumentNullException naming the value when it is null.
        /// </summary>
        public static void IsNotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }
}
