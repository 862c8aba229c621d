namespace Talbevia.Reports.Core.Filesystem
{
    public interface IDoesFileExist
    {
        /// <summary>
        /// False for directories, invalid paths and files the user may not read.
        /// </summary>
        bool DoesExist(string path);
    }
}
