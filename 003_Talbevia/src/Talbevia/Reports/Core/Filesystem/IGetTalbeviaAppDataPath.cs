namespace Talbevia.Reports.Core.Filesystem
{
    public interface IGetTalbeviaAppDataPath
    {
        /// <summary>
        /// Returns the product's folder for per-user data, creating it first if needed.
        /// </summary>
        string GetOrCreate();
    }
}
