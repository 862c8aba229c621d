/*
 * Converts a UTC DateTime to local time.
 */
using System;

namespace Talbevia.Reports.Util
{
    public interface IUtcToLocal
    {
        DateTime ToLocal(DateTime utc);
    }
}
