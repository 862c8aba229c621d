using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Cancels the token that the workbook's connections hand to their server requests, so loads
    /// still running for the workbook stop. The token stays cancelled until the connection scope
    /// is rebuilt, which the next refresh does.
    /// </summary>
    public class CancelRefreshService : ICancelRefresh
    {
        private readonly IGetLoadedConnections _getLoadedConnections;
        private readonly IConnectionScopeResolver _connectionScopeResolver;

        public CancelRefreshService(IGetLoadedConnections getLoadedConnections, IConnectionScopeResolver connectionScopeResolver)
        {
            _getLoadedConnections = getLoadedConnections;
            _connectionScopeResolver = connectionScopeResolver;
        }

        public void CancelRefresh(string workbookName)
        {
            foreach (var connection in _getLoadedConnections.GetLoadedConnections(workbookName))
            {
                _connectionScopeResolver.Resolve<IRefreshCancellationManager>(connection).Cancel();
            }
        }
    }
}
