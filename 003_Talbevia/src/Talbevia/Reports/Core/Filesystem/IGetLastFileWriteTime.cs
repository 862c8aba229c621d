using System;

namespace Talbevia.Reports.Core.Filesystem
{
    public interface IGetLastFileWriteTime
    {
        /// <summary>
        /// The last write time in UTC (Kind is Utc).
        /// </summary>
        DateTime Get(string path);
    }
}
