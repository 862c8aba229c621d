using System.IO;

namespace Talbevia.Reports.Core.Filesystem
{
    public class DoesFileExistService : IDoesFileExist
    {
        public bool DoesExist(string path)
        {
            return File.Exists(path);
        }
    }
}
