using System;
using System.Collections.Concurrent;
using System.IO;

namespace Talbevia.Reports.Database
{
    /// <summary>
    /// One lock object per database file for the whole process; paths naming the same file (by
    /// full path, ignoring case) share it.
    /// </summary>
    public class DatabaseWriterLockContext : IDatabaseWriterLockContext
    {
        private readonly ConcurrentDictionary<string, object> _lockObjects = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object GetExclusiveWriterLockObject(string cacheDatabasePath)
        {
            return _lockObjects.GetOrAdd(Path.GetFullPath(cacheDatabasePath), _ => new object());
        }
    }
}
