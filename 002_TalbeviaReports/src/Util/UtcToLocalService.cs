/*
 * Converts a time to the machine's local time; Local-kind input comes back unchanged and
 * Unspecified is treated as UTC.
 */
using System;

namespace Talbevia.Reports.Util
{
    public class UtcToLocalService : IUtcToLocal
    {
        public DateTime ToLocal(DateTime utc)
        {
            return utc.ToLocalTime();
        }
    }
}
