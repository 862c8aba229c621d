/*
 * Keeps a per-workbook-name flag saying whether a refresh is needed after connections are preset.
 * Marking takes the name as a string, while querying takes a Workbook and uses its Name. An
 * unknown name is stored and returned as false.
 */
using System.Collections.Concurrent;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Startup
{
    public class IsRefreshRequiredAfterPresettingConnectionsService : IIsRefreshRequiredAfterPresettingConnections
    {
        public void IndicateRefreshRequiredAfterPresettingConnections(string workbookName)
        {
            _isRefreshRequiredAfterPresetting.AddOrUpdate(workbookName, true, (x, y) => true);
        }

        public bool IsRefreshRequiredAfterPresettingConnections(Workbook workbook)
        {
            return _isRefreshRequiredAfterPresetting.GetOrAdd(workbook.Name, false);
        }

        private ConcurrentDictionary<string, bool> _isRefreshRequiredAfterPresetting = new ConcurrentDictionary<string, bool>();
    }
}
