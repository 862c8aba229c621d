namespace Talbevia.Reports.Core.Filesystem
{
    public interface IIsOneDrivePath
    {
        /// <summary>
        /// True for a path inside a folder that OneDrive synchronises, and for a OneDrive web
        /// address.
        /// </summary>
        bool IsOneDrivePath(string path);
    }
}
