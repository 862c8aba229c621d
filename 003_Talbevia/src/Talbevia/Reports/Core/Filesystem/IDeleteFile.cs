namespace Talbevia.Reports.Core.Filesystem
{
    public interface IDeleteFile
    {
        /// <summary>
        /// Deletes the file if it is there; failures to delete an existing file are thrown.
        /// </summary>
        void DeleteIfExists(string path);

        /// <summary>
        /// Like DeleteIfExists, but an I/O or access failure is swallowed; returns whether the
        /// file is gone afterwards.
        /// </summary>
        bool TryDeleteIfExists(string path);
    }
}
