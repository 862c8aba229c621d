/*
 * Checks advanced-feature licensing across every connection loaded in the workbook.
 * GetAvailabilities switches to the macro context, reads the loaded connections, and asks a
 * per-connection scoped IGetAdvancedFeaturesAvailable for each one's availability, all
 * concurrently. The two public checks apply different rules to that shared list: one throws
 * ModuleNotLicensedException if any connection is NotAvailable, the other only if every connection
 * is.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop.Licensing
{
    public class EnsureAdvancedFeaturesAvailableForWorkbookConnectionsService : IEnsureAdvancedFeaturesAvailableForWorkbookConnections
    {
        private readonly IGetLoadedConnections _getLoadedConnections;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IConnectionScopeResolver _connectionScopeResolver;

        public EnsureAdvancedFeaturesAvailableForWorkbookConnectionsService(
            IGetLoadedConnections getLoadedConnections,
            ISwitchToMacroContext switchToMacroContext,
            IConnectionScopeResolver connectionScopeResolver)
        {
            _getLoadedConnections = getLoadedConnections;
            _switchToMacroContext = switchToMacroContext;
            _connectionScopeResolver = connectionScopeResolver;
        }

        public async Task EnsureForAllConnectionsAsync(CancellationToken token)
        {
            var allLicensingResults = await GetAvailabilities(token);
            // With no match, FirstOrDefault on a value tuple returns the default tuple, a null
            // connection paired with the enum's default value, which the next line treats as "none
            // found".
            var problematicConnection = allLicensingResults.FirstOrDefault(x => x.Availability == AdvancedFeaturesAvailability.NotAvailable);
            if (problematicConnection.Connection == null && problematicConnection.Availability == default(AdvancedFeaturesAvailability))
            {
                return;
            }

            // Only the URL of the first NotAvailable connection is reported; later failing
            // connections are not mentioned.
            throw new Core.Licensing.ModuleNotLicensedException(problematicConnection.Connection.Url, "XX");
        }

        public async Task EnsureForAtLeastOneConnectionAsync(CancellationToken token)
        {
            var allLicensingResults = await GetAvailabilities(token);
            // This guard matters because All is true for zero items, so without it an empty list
            // would throw and then index a missing element.
            if (allLicensingResults.Count > 0)
            {
                if (allLicensingResults.All(x => x.Availability == AdvancedFeaturesAvailability.NotAvailable))
                {
                    // Example: three connections that are all NotAvailable throw with the first
                    // one's URL, but if even one is Available, nothing is thrown.
                    throw new Core.Licensing.ModuleNotLicensedException(allLicensingResults[0].Connection.Url, "XX");
                }
            }
        }

        private async Task<IReadOnlyList<( IAcumaticaConnection Connection, AdvancedFeaturesAvailability Availability)>> GetAvailabilities(CancellationToken token)
        {
            await _switchToMacroContext.YieldAsync();
            var connections = _getLoadedConnections.GetLoadedConnections();
            var licensingResultTasks = connections.Select(
                async x =>
                {
                    var licensingResult = await _connectionScopeResolver.Resolve<IGetAdvancedFeaturesAvailable>(x).GetAsync(token);

                    return (x, licensingResult);
                });

            // Task.WhenAll keeps the results in connection order and faults if any single lookup
            // fails.
            return await Task.WhenAll(licensingResultTasks);
        }
    }
}
