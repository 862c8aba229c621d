/*
 * Resets the connection cache of each connection loaded for the named workbook, except those whose
 * status is Offline, which keep their cached data.
 */
using System.Linq;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.Util.EnumerableExtensions;

namespace Talbevia.Reports.ExcelInterop.Connection
{
    public class ClearCachesForNonOfflineConnectionsService : IClearCachesForNonOfflineConnections
    {
        public ClearCachesForNonOfflineConnectionsService(IGetLoadedConnections getLoadedConnections,
            IClearConnectionCache resetConnectionCacheService)
        {
            _getLoadedConnections = getLoadedConnections;
            _resetConnectionCacheService = resetConnectionCacheService;
        }

        private readonly IGetLoadedConnections _getLoadedConnections;
        private readonly IClearConnectionCache _resetConnectionCacheService;

        public void ClearCachesForNonOfflineConnections(string workbookName)
        {
            // Every other status, including Disconnected, is reset. The filter is lazy and runs
            // once, as ForEach walks the sequence.
            _getLoadedConnections
                .GetLoadedConnections(workbookName)
                .Where(c => c.Status != ConnectionStatus.Offline)
                .ForEach(_resetConnectionCacheService.ResetConnectionCache);
        }
    }
}
