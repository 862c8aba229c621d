/*
 * Loads licenses from a local folder and downloads them from a fixed base URL when they are
 * missing or need a refresh. GetLicenseAsync runs its check, download and reload steps under one
 * async lock, so concurrent callers never download or read the same files at once. Each URL maps
 * to two possible file names, an exact one and a wildcard one. The exact file is preferred on
 * disk, and it is also tried first when downloading. The ClearCache overloads delete files so that
 * the next GetLicenseAsync call downloads them again.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.Core.ResourceManagement;

#nullable enable

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    public class LicenseProvider : ManagedDisposableBase, ILicenseProvider
    {
        private readonly IDeleteFile _deleteFile;
        private readonly IReadLicenseFromFile _readLicenseFromFile;
        private readonly IGetTalbeviaAppDataPath _getTalbeviaAppDataPath;
        /// <summary>
        /// Serializes GetLicenseAsync bodies. It is released in OnDispose.
        /// </summary>
        private readonly AsyncSemaphoreLocker _locker = new AsyncSemaphoreLocker();
        private const string _baseUrl = "https://secure.licensing.example/licenses/reports/";
        private string? _licensesPath;

        /// <summary>
        /// Computed on first use, so GetOrCreate on the app-data path runs once per instance.
        /// </summary>
        private string LicensesPath => _licensesPath ??= Path.Combine(_getTalbeviaAppDataPath.GetOrCreate(), "Licenses");

        public LicenseProvider(IDeleteFile deleteFile, IReadLicenseFromFile readLicenseFromFile, IGetTalbeviaAppDataPath getTalbeviaAppDataPath)
        {
            _deleteFile = deleteFile;
            _readLicenseFromFile = readLicenseFromFile;
            _getTalbeviaAppDataPath = getTalbeviaAppDataPath;
        }

        public void ClearCache()
        {
            if (Directory.Exists(LicensesPath))
            {
                // This removes every file in the folder, not only license files for one URL.
                foreach (var licenseFile in Directory.GetFiles(LicensesPath))
                {
                    _deleteFile.DeleteIfExists(licenseFile);
                }
            }
        }

        public void ClearCache(string url)
        {
            if (Directory.Exists(LicensesPath))
            {
                // Both variants are deleted because LoadLicenseFromDiskAsync would otherwise fall
                // back to a stale wildcard file.
                ClearSingleCache(url, isWildcardLicense: false);
                ClearSingleCache(url, isWildcardLicense: true);
            }
        }

        private void ClearSingleCache(string url, bool isWildcardLicense)
        {
            var path = Path.Combine(LicensesPath, License.GetLicenseFileNameFromUrl(url, isWildcardLicense));
            _deleteFile.DeleteIfExists(path);
        }

        /// <summary>
        /// The file found on disk is used as-is unless it is missing or NeedsRefresh says
        /// otherwise. After any download, the result is read back from disk, so the returned
        /// license always comes from a file.
        /// </summary>
        public async Task<License> GetLicenseAsync(string url, CancellationToken token)
        {
            License? license = null;

            await _locker.LockAsync(async () =>
            {
                if (!Directory.Exists(LicensesPath))
                {
                    Directory.CreateDirectory(LicensesPath);
                }

                license = await LoadLicenseFromDiskAsync(url, token);

                if (license == null || license.NeedsRefresh())
                {
                    try
                    {
                        // The exact-name download is tried first. Only a 404 from it, seen as
                        // LicenseNotFoundException, leads to the wildcard attempt. Any other
                        // failure propagates as LicenseLoadException.
                        await DownloadLicense(License.GetLicenseFileNameFromUrl(url, isWildcardLicense: false), token);
                    }
                    catch (LicenseNotFoundException)
                    {
                        // If the wildcard download also returns 404, its LicenseNotFoundException
                        // leaves this method.
                        await DownloadLicense(License.GetLicenseFileNameFromUrl(url, isWildcardLicense: true), token);
                    }

                    license = await LoadLicenseFromDiskAsync(url, token);

                    if (license == null)
                    {
                        throw new LicenseNotFoundException();
                    }
                }
            }, token);

            // Inside the lock, license is either assigned a non-null value or an exception is
            // thrown, which justifies the null-forgiving operator.
            return license!;
        }

        private async Task<License?> LoadLicenseFromDiskAsync(string url, CancellationToken token)
        {
            // The exact file wins whenever both exist. The wildcard file is only looked at when
            // the exact file is absent.
            string path = Path.Combine(LicensesPath, License.GetLicenseFileNameFromUrl(url, isWildcardLicense: false));

            if (!File.Exists(path))
            {
                path = Path.Combine(LicensesPath, License.GetLicenseFileNameFromUrl(url, isWildcardLicense: true));
            }

            if (File.Exists(path))
            {
                return await SafeLoadLicenseAsync(path, token);
            }
            else
            {
                return null;
            }
        }

        private async Task DownloadLicense(string licenseFileName, CancellationToken token)
        {
            var licenseFileLocalPath = Path.Combine(LicensesPath, licenseFileName);

            // The token is linked to WebClient.CancelAsync. A cancellation then surfaces as a
            // WebException with status RequestCanceled, which ends as LicenseLoadException below.
            using var webClient = new WebClient();
            using var tokenRegistration = token.Register(webClient.CancelAsync);

            try
            {
                await webClient.DownloadFileTaskAsync($"{_baseUrl}{licenseFileName}", licenseFileLocalPath);
            }
            catch (WebException ex)
            {
                // Removes any partly written file, so a failed download never leaves a file that
                // later loads as a license.
                _deleteFile.TryDeleteIfExists(licenseFileLocalPath);

                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    // Only an HTTP 404 maps to LicenseNotFoundException, which is the signal
                    // GetLicenseAsync uses to try the wildcard name.
                    if (ex.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new LicenseNotFoundException();
                    }

                    throw new LicenseLoadException(ex.Message, ex);
                }

                throw new LicenseLoadException(ex.Message, ex);
            }
        }

        private async Task<License?> SafeLoadLicenseAsync(string path, CancellationToken token)
        {
            try
            {
                return await _readLicenseFromFile.ReadAsync(path, token);
            }
            catch (Exception ex)
            {
                // A file that cannot be read is deleted, so the next GetLicenseAsync call finds
                // nothing on disk and downloads it again.
                _deleteFile.TryDeleteIfExists(path);
                throw new LicenseLoadException(ex.Message, ex);
            }
        }

        protected override void OnDispose()
        {
            _locker.Dispose();
        }
    }
}
