/*
 * Caches license status per URL as tasks, so concurrent callers for one URL share a single load. A
 * load fetches the license, converts it, and re-fetches once after clearing the disk cache if the
 * result is expired. A missing license becomes a not-loaded, invalid status. ForceReload or
 * ClearCache drop cached entries so that the next call loads again.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Licensing;

#nullable enable

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    public class LicenseStatusProvider : ILicenseStatusProvider
    {
        private readonly ILicenseToStatusConverter _licenseToStatusConverter;
        private readonly ILicenseProvider _licenseProvider;
        /// <summary>
        /// A task stays cached after it finishes, including when it faulted, until ForceReload
        /// removes it or ClearCache runs.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task<LicenseStatus>> _licenses = new ConcurrentDictionary<string, Task<LicenseStatus>>();

        public LicenseStatusProvider(ILicenseToStatusConverter licenseToStatusConverter, ILicenseProvider licenseProvider)
        {
            _licenseToStatusConverter = licenseToStatusConverter;
            _licenseProvider = licenseProvider;
        }

        /// <summary>
        /// This starts a load if none is cached, but returns null instead of waiting. A cached
        /// faulted task makes Result throw AggregateException.
        /// </summary>
        public LicenseStatus? FindCachedLicenseStatus(string url)
        {
            var task = GetLicenseTask(url, CancellationToken.None);

            if (!task.IsCompleted)
            {
                return null;
            }

            return task.Result;
        }

        public async Task<LicenseStatus> GetLicenseStatusAsync(string url, LicenseStatusCachingBehavior licenseStatusCachingBehavior, CancellationToken token)
        {
            if (licenseStatusCachingBehavior == LicenseStatusCachingBehavior.ForceReload)
            {
                // Removing the entry first makes GetOrAdd below create a fresh task.
                _licenses.TryRemove(url, out _);
            }

            return await GetLicenseTask(url, token);
        }

        private Task<LicenseStatus> GetLicenseTask(string url, CancellationToken token)
        {
            // The cached task keeps the token of the call that created it. Later callers with
            // other tokens share that same task.
            return _licenses.GetOrAdd(url, (x) => GetLicenseForUrlFromServiceAsync(x, token));
        }

        private async Task<LicenseStatus> GetLicenseForUrlFromServiceAsync(string url, CancellationToken token)
        {
            try
            {
                var license = await _licenseProvider.GetLicenseAsync(url, token);
                var status = _licenseToStatusConverter.Convert(license);

                if (status.IsExpired)
                {
                    // Expired status triggers deletion of both license files and one new download.
                    // That second status is returned even if it is still expired.
                    _licenseProvider.ClearCache(url);
                    license = await _licenseProvider.GetLicenseAsync(url, token);
                    status = _licenseToStatusConverter.Convert(license);
                }

                return status;
            }
            catch (LicenseNotFoundException)
            {
                return new LicenseStatus
                {
                    IsLoaded = false,
                    IsValid = false
                };
            }
        }

        public void ClearCache()
        {
            _licenses.Clear();
        }
    }
}
