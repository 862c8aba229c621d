using System.IO;

namespace Talbevia.Reports.Core.Filesystem
{
    /// <summary>
    /// Each product supplies its own folder through Path; the folder is created on every call
    /// that finds it missing, and the path is returned exactly as supplied.
    /// </summary>
    public abstract class GetTalbeviaAppDataPathBase : IGetTalbeviaAppDataPath
    {
        protected abstract string Path { get; }

        public string GetOrCreate()
        {
            var path = Path;

            Directory.CreateDirectory(path);

            return path;
        }
    }
}
