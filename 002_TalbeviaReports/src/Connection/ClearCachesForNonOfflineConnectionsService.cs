/*
 * Clears the cached data of each loaded connection of a named workbook whose status is not
 * Offline. Connections come from IGetLoadedConnections by workbook name and are filtered. Each
 * remaining connection is handed to IClearConnectionCache.ResetConnectionCache, one at a time.
 */
namespace Talbevia.Reports.Connection
{
#region

using System.Linq;
using Util.EnumerableExtensions;

#endregion

public class ClearCachesForNonOfflineConnectionsService : IClearCachesForNonOfflineConnections
{
    private readonly IGetLoadedConnections _getLoadedConnections;
    private readonly IClearConnectionCache _resetConnectionCacheService;

    public ClearCachesForNonOfflineConnectionsService( IGetLoadedConnections getLoadedConnections,
                                                       IClearConnectionCache resetConnectionCacheService )
    {
        _getLoadedConnections       = getLoadedConnections;
        _resetConnectionCacheService = resetConnectionCacheService;
    }

    public void ClearCachesForNonOfflineConnections( string workbookName )
    {
        // Offline connections are skipped, and a workbook with no loaded connections does nothing.
        _getLoadedConnections
            .GetLoadedConnections( workbookName )
            .Where( c => c.Status != ConnectionStatus.Offline )
            .ForEach( _resetConnectionCacheService.ResetConnectionCache );
    }
}
}
