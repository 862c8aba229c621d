namespace Talbevia.Reports.Core.Util
{
    public interface IOpenUri
    {
        /// <summary>
        /// Opens the address with the program the system associates with it, e.g. the default
        /// browser for a web address.
        /// </summary>
        void Open(string uri);
    }
}
