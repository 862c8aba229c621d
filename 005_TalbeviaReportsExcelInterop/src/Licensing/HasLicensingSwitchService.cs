/*
 * Checks whether a module code is licensed for the current connection. It fetches the license
 * status for the connection URL, accepting a cached status, and looks for an exact match in its
 * licensed-module list.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    public class HasLicensingSwitchService : IHasLicensingSwitch
    {
        private readonly IAcumaticaConnection _connection;
        private readonly ILicenseStatusProvider _licenseStatusProvider;

        public HasLicensingSwitchService(IAcumaticaConnection connection, ILicenseStatusProvider licenseStatusProvider)
        {
            _connection = connection;
            _licenseStatusProvider = licenseStatusProvider;
        }

        public async Task<bool> HasSwitchAsync(string module, CancellationToken token)
        {
            var status = await _licenseStatusProvider.GetLicenseStatusAsync(_connection.Url, LicenseStatusCachingBehavior.AllowCached, token);
            // Enumerable.Contains uses default string equality, so "gw" does not match "GW".
            return status.LicensedModules.Contains(module);
        }
    }
}
