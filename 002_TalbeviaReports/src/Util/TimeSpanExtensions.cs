/*
 * Scales a TimeSpan by an integer factor through its ticks: 90 seconds times 3 is 270 seconds.
 */
using System;

namespace Talbevia.Reports.Util
{
    public static class TimeSpanExtensions
    {
        public static TimeSpan Multiply(this TimeSpan value, int times)
        {
            return TimeSpan.FromTicks(value.Ticks * times);
        }
    }
}
