using System;
using System.Globalization;

namespace Talbevia.Reports.Core.Util
{
    public static class IntExtensions
    {
        /// <summary>
        /// Zero or a negative count runs the action no times.
        /// </summary>
        public static void Times(this int numberOfTimes, Action action)
        {
            for (int i = 0; i < numberOfTimes; i++)
            {
                action();
            }
        }

        /// <summary>
        /// Formats with the invariant culture; a null format gives the general format.
        /// </summary>
        public static string ToInvariantString(this int value, string format = null)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
