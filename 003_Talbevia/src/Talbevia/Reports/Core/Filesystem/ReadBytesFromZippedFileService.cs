using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.Filesystem
{
    public class ReadBytesFromZippedFileService : IReadBytesFromZippedFile
    {
        /// <summary>
        /// Folder entries are ignored; an archive holding no file or more than one file is
        /// rejected with InvalidDataException, as is a file that is not a zip archive.
        /// </summary>
        public async Task<byte[]> ReadAsync(string path, CancellationToken cancellationToken)
        {
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, useAsync: true))
            using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Read))
            {
                // Entries whose name is empty are folders.
                var fileEntries = archive.Entries.Where(entry => entry.Name.Length > 0).ToArray();

                if (fileEntries.Length != 1)
                {
                    throw new InvalidDataException($"The archive '{path}' should contain exactly one file but contains {fileEntries.Length}.");
                }

                using (var entryStream = fileEntries[0].Open())
                using (var result = new MemoryStream())
                {
                    await entryStream.CopyToAsync(result, 81920, cancellationToken);

                    return result.ToArray();
                }
            }
        }
    }
}
