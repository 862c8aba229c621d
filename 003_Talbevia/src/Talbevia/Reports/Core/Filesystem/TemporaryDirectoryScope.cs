using System;
using System.IO;

namespace Talbevia.Reports.Core.Filesystem
{
    /// <summary>
    /// Creates a new, uniquely named directory under the user's temporary folder; disposing
    /// deletes it with everything in it.
    /// </summary>
    public class TemporaryDirectoryScope : ITemporaryDirectoryScope
    {
        private bool _isDisposed;

        public TemporaryDirectoryScope()
        {
            DirectoryPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(DirectoryPath);
        }

        public string DirectoryPath { get; }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            try
            {
                if (Directory.Exists(DirectoryPath))
                {
                    Directory.Delete(DirectoryPath, recursive: true);
                }
            }
            catch (IOException)
            {
                // A file still held open, e.g. by the mail client, leaves the directory behind in
                // the temporary folder instead of failing the operation that used it.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
