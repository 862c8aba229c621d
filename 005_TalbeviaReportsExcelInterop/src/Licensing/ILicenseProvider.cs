/*
 * Disposable async source of licenses keyed by URL, with cache clearing either for everything or
 * for one URL.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Licensing;

namespace Talbevia.Reports.ExcelInterop.Licensing;

public interface ILicenseProvider : IDisposable
{
    void ClearCache();

    void ClearCache(string url);

    Task<License> GetLicenseAsync(string url, CancellationToken token = default);
}
