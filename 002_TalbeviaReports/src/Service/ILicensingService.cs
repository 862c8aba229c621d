/*
 * Asynchronous license lookup by URL, with calls that clear cached data entirely or for a single
 * URL.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Core.Licensing;

namespace Talbevia.Reports.Service
{
    internal interface ILicensingService
    {
        void ClearCache();
        void ClearCache(string url);
        Task<License> GetLicenseAsync(string url);
    }
}
