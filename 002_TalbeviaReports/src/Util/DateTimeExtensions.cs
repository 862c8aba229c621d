/*
 * Relabels a DateTime's Kind without shifting its ticks, so 10:00 Unspecified becomes 10:00 Utc.
 */
using System;

namespace Talbevia.Reports.Util
{
    public static class DateTimeExtensions
    {
        public static DateTime InterpretAs(this DateTime value, DateTimeKind kind)
        {
            return DateTime.SpecifyKind(value, kind);
        }
    }
}
