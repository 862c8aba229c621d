using System.Collections.Generic;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Drilldown
{
    /// <summary>
    /// Gathers the records that worksheet functions report while a drilldown recalculates cells.
    /// Each record is tagged with the cell, connection and options current when it arrives.
    /// Functions may compute on several threads, so the list is guarded by a lock.
    /// </summary>
    public class DrilldownDataCollector : IDrilldownDataCollector
    {
        private readonly object _lock = new object();
        private readonly List<DrilldownData> _collectedData = new List<DrilldownData>();
        private volatile bool _isActive;

        public bool IsActive => _isActive;

        /// <summary>
        /// Drops what an earlier drilldown collected, so each drilldown sees only its own records.
        /// </summary>
        public void StartCollecting()
        {
            lock (_lock)
            {
                _collectedData.Clear();
                _isActive = true;
            }
        }

        public void StopCollecting()
        {
            _isActive = false;
        }

        public void Collect(IDrillableEntity entity)
        {
            lock (_lock)
            {
                if (!_isActive)
                {
                    return;
                }

                _collectedData.Add(new DrilldownData(CurrentConnection, CurrentOptions, CurrentCellAddress, entity));
            }
        }

        /// <summary>
        /// A copy taken under the lock, so callers can enumerate it while collection goes on.
        /// </summary>
        public IEnumerable<DrilldownData> CollectedData
        {
            get
            {
                lock (_lock)
                {
                    return _collectedData.ToArray();
                }
            }
        }

        public string CurrentCellAddress { get; set; }

        public AcumaticaConnection CurrentConnection { get; set; }

        public WorkbookOptions CurrentOptions { get; set; }
    }
}
