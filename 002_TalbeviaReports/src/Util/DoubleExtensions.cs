/*
 * Tests whether a double has no fractional part and, if so, also returns it as an int.
 */
using System;

namespace Talbevia.Reports.Util
{
    public static class DoubleExtensions
    {
        public static bool IsInteger(this double value, out int? integerValue)
        {
            integerValue = null;

            int trunc = (int)value;
            // double.Epsilon is the smallest positive double, so only a zero difference passes:
            // 3.0 gives true and 3, while 3.5 truncates to 3, differs by 0.5 and gives false.
            bool result = Math.Abs(value - trunc) < double.Epsilon;
            if (result)
            {
                integerValue = trunc;
            }

            return result;
        }
    }
}
