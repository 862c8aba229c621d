/*
 * Caching choice for license status; AllowCached is the default parameter value in
 * GetLicenseStatusAsync.
 */
namespace Talbevia.Reports.ExcelInterop.Licensing;

public enum LicenseStatusCachingBehavior
{
    AllowCached,
    ForceReload
}
