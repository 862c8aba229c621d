using System;
using System.IO;

namespace Talbevia.Reports.Core.Filesystem
{
    public class DeleteFileService : IDeleteFile
    {
        public void DeleteIfExists(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public bool TryDeleteIfExists(string path)
        {
            try
            {
                DeleteIfExists(path);
                return true;
            }
            catch (IOException)
            {
                // A file still held open, e.g. by Excel, cannot be removed now.
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
