/*
 * Force-clears the cached OData v3 metadata of each non-Offline connection loaded for a workbook,
 * running the clears concurrently. Each connection's scope supplies its own IGetODataV3Metadata,
 * and the ForceClearAsync tasks are joined by Task.WhenAll and passed to WaitOrCancel with the
 * optional token.
 */
namespace Talbevia.Reports.Connection
{
#region

using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Connection;

#endregion

public class DropInquiryMetadataForNonOfflineConnectionsService
    : IDropInquiryMetadataForNonOfflineConnections
{
    private readonly IGetLoadedConnections    _getLoadedConnections;
    private readonly IConnectionScopeResolver _connectionScopeResolver;

    public DropInquiryMetadataForNonOfflineConnectionsService(
        IGetLoadedConnections    getLoadedConnections,
        IConnectionScopeResolver connectionScopeResolver )
    {
        _getLoadedConnections    = getLoadedConnections;
        _connectionScopeResolver = connectionScopeResolver;
    }

    public Task DropAsync( string workbookName, CancellationToken? cancellationToken = null )
    {
        // Task.WhenAll enumerates the Select eagerly, so every clear starts before any is awaited.
        // An exception thrown while resolving surfaces synchronously from DropAsync rather than
        // inside the returned task, and an empty set of connections yields an already completed
        // task.
        return Task
               .WhenAll( _getLoadedConnections
                         .GetLoadedConnections( workbookName )
                         .Where( x => x.Status != ConnectionStatus.Offline )
                         .Select( x => _connectionScopeResolver
                                       .Resolve<OData.IGetODataV3Metadata>( x )
                                       .ForceClearAsync() ) )
               .WaitOrCancel( cancellationToken );
    }
}
}
