using System;
using System.IO;

namespace Talbevia.Reports.Core.Filesystem
{
    public class GetLastFileWriteTimeService : IGetLastFileWriteTime
    {
        /// <summary>
        /// A missing file throws FileNotFoundException rather than returning the 1601 date that
        /// File.GetLastWriteTimeUtc gives for it.
        /// </summary>
        public DateTime Get(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The file does not exist.", path);
            }

            return File.GetLastWriteTimeUtc(path);
        }
    }
}
