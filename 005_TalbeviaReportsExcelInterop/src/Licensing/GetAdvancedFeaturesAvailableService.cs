/*
 * Decides whether advanced features are available for one connection by asking IHasLicensingSwitch
 * whether a named switch exists. EnsureAsync turns a NotAvailable answer into a
 * ModuleNotLicensedException that carries this connection's URL.
 */
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    public class GetAdvancedFeaturesAvailableService : IGetAdvancedFeaturesAvailable
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IHasLicensingSwitch _hasLicensingSwitch;

        public GetAdvancedFeaturesAvailableService(IAcumaticaConnection connection, IHasLicensingSwitch hasLicensingSwitch)
        {
            _connection = connection;
            _hasLicensingSwitch = hasLicensingSwitch;
        }

        public async Task EnsureAsync(CancellationToken token)
        {
            var licensed = await GetAsync(token);
            // Any value other than NotAvailable passes, so only that one state blocks the caller.
            if (licensed != AdvancedFeaturesAvailability.NotAvailable)
            {
                return;
            }

            throw new Core.Licensing.ModuleNotLicensedException(_connection.Url, "XX");
        }

        public async Task<AdvancedFeaturesAvailability> GetAsync(CancellationToken token)
        {
            var switchExists = await _hasLicensingSwitch.HasSwitchAsync("XX", token);
            // A present switch yields NotAvailable and an absent one yields Available; this method
            // produces no other value.
            return switchExists ? AdvancedFeaturesAvailability.NotAvailable : AdvancedFeaturesAvailability.Available;
        }
    }
}
