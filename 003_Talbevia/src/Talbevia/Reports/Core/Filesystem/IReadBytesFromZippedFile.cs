using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.Filesystem
{
    public interface IReadBytesFromZippedFile
    {
        /// <summary>
        /// Returns the unpacked content of the single file stored in the zip archive at the path.
        /// </summary>
        Task<byte[]> ReadAsync(string path, CancellationToken cancellationToken);
    }
}
