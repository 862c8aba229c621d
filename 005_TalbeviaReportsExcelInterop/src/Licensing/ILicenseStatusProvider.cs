/*
 * Gives license status per URL. FindCachedLicenseStatus reads only what is cached, while
 * GetLicenseStatusAsync may load the status; it uses cached data by default unless ForceReload is
 * passed.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.Licensing;

public interface ILicenseStatusProvider
{
    LicenseStatus FindCachedLicenseStatus(string url);

    Task<LicenseStatus> GetLicenseStatusAsync(
        string url,
        LicenseStatusCachingBehavior licenseStatusCachingBehavior =
            LicenseStatusCachingBehavior.AllowCached,
        CancellationToken token = default);

    void ClearCache();
}
