using System;

namespace Talbevia.Reports.Util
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
    }
}
