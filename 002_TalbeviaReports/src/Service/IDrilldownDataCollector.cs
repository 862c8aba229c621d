/*
 * Collects drilldown data with start and stop calls, an activity flag and a collect call for each
 * drillable entity, and exposes the collected data. The current cell address, connection and
 * workbook options are settable context kept alongside it.
 */
using System.Collections.Generic;
using Talbevia.Reports.Data;
using Talbevia.Reports.Drilldown;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Service
{
    public interface IDrilldownDataCollector
    {
        bool IsActive { get; }
        void StartCollecting();
        void StopCollecting();
        void Collect(IDrillableEntity entity);

        IEnumerable<DrilldownData> CollectedData { get; }

        string CurrentCellAddress { get; set; }
        AcumaticaConnection CurrentConnection { get; set; }
        WorkbookOptions CurrentOptions { get; set; }
    }
}
