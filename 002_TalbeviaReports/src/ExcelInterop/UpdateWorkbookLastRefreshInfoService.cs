using System.Linq;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Data;
using Talbevia.Reports.Database;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Util;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Stores who refreshed and when in the cache database of each connected connection of the
    /// workbook, where LASTREFRESHBY and LASTREFRESHDATE read it. Offline and disconnected
    /// connections keep their former record.
    /// </summary>
    public class UpdateWorkbookLastRefreshInfoService : IUpdateWorkbookLastRefreshInfo
    {
        private readonly IGetLoadedConnections _getLoadedConnections;
        private readonly IConnectionScopeResolver _connectionScopeResolver;
        private readonly IGetSystemUserName _getSystemUserName;
        private readonly ICurrentMomentService _currentMomentService;

        public UpdateWorkbookLastRefreshInfoService(IGetLoadedConnections getLoadedConnections, IConnectionScopeResolver connectionScopeResolver,
            IGetSystemUserName getSystemUserName, ICurrentMomentService currentMomentService)
        {
            _getLoadedConnections = getLoadedConnections;
            _connectionScopeResolver = connectionScopeResolver;
            _getSystemUserName = getSystemUserName;
            _currentMomentService = currentMomentService;
        }

        public void UpdateWorkbookLastRefreshInfo(string workbookName)
        {
            var lastRefreshedBy = _getSystemUserName.SystemUserName;
            var lastRefreshedUtc = _currentMomentService.GetUtcNow();

            foreach (var connection in _getLoadedConnections.GetLoadedConnections(workbookName).Where(c => c.Status == ConnectionStatus.Connected))
            {
                // The table holds a single record, the latest refresh.
                _connectionScopeResolver.Resolve<IConnectionDatabaseWriter>(connection).ExecuteWriteTransaction(database =>
                {
                    database.CreateTable<ConnectionLastRefreshInfo>();
                    database.DeleteAll<ConnectionLastRefreshInfo>();
                    database.Insert(new ConnectionLastRefreshInfo
                    {
                        LastRefreshedBy = lastRefreshedBy,
                        LastRefreshedUtc = lastRefreshedUtc
                    });
                });
            }
        }
    }
}
