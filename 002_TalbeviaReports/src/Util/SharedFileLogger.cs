using System;
using System.Collections.Concurrent;
using System.IO;

namespace Talbevia.Reports.Util
{
    public static class SharedFileLogger
    {
        private static readonly ConcurrentDictionary<string, TextWriter> _sharedWriters = new ConcurrentDictionary<string, TextWriter>();

        /// <summary>
        /// Appends a timestamped line to the given file.
        /// One TextWriter per file is cached and shared between all threads; writes to it are synchronized with a lock,
        /// so that lines written concurrently do not end up intermingled.
        /// </summary>
        public static void LogWithTimestamp(string filePath, string text)
        {
            // The key is the lower-cased full path, so different spellings of one file share one
            // writer; writers stay cached and open for the process lifetime.
            TextWriter writer;
            lock (_sharedWriters)
            {
                writer = _sharedWriters.GetOrAdd(Path.GetFullPath(filePath).ToLowerInvariant(), key => File.AppendText(filePath));
            }
            lock (writer)
            {
                // Flushing inside the lock makes each line reach the file before another thread
                // writes.
                writer.WriteLine(string.Format("{0:MM/dd/yyyy hh:mm:ss.fff tt}: {1}", DateTime.Now, text));
                writer.Flush();
            }
        }
    }
}
