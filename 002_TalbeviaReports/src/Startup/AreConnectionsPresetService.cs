/*
 * Remembers, per workbook name, whether that workbook's connections have been preset. Once set to
 * true the flag stays true, and querying an unknown name stores and returns false.
 */
using System.Collections.Concurrent;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Startup
{
    public class AreConnectionsPresetService : IAreConnectionsPreset
    {
        public bool AreConnectionsPreset(string workbookName)
        {
            return _areConnectionsPresetIndications.GetOrAdd(workbookName, false);
        }

        public void IndicateConnectionsPreset(Workbook workbook)
        {
            _areConnectionsPresetIndications.AddOrUpdate(workbook.Name, true, (x, y) => true);
        }

        private ConcurrentDictionary<string, bool> _areConnectionsPresetIndications = new ConcurrentDictionary<string, bool>();
    }
}
