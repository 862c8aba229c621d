using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Drops the connection scopes of the workbook's connections, and with them the services,
    /// function results and cancellation state they hold; the next use builds new scopes.
    /// </summary>
    public class ResetWorkbookScopeService : IResetWorkbookScope
    {
        private readonly IGetLoadedConnections _getLoadedConnections;
        private readonly IResetConnectionScope _resetConnectionScope;

        public ResetWorkbookScopeService(IGetLoadedConnections getLoadedConnections, IResetConnectionScope resetConnectionScope)
        {
            _getLoadedConnections = getLoadedConnections;
            _resetConnectionScope = resetConnectionScope;
        }

        public void ResetWorkbookScope(string workbookName)
        {
            foreach (var connection in _getLoadedConnections.GetLoadedConnections(workbookName))
            {
                // The scope leaves the pool at once; only the disposal of the old scope goes on
                // after this returns.
                _ = _resetConnectionScope.ResetAsync(connection);
            }
        }
    }
}
