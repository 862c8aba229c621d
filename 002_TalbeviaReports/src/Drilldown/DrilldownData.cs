using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Drilldown
{
    /// <summary>
    /// One collected drilldown record: the entity with the connection and workbook options it was
    /// computed with, and the address of the cell whose calculation produced it.
    /// </summary>
    public class DrilldownData
    {
        public DrilldownData(IAcumaticaConnection connection, WorkbookOptions options, string sourceAddress, IDrillableEntity entity)
        {
            Connection = connection;
            Options = options;
            SourceAddress = sourceAddress;
            Entity = entity;
        }

        public IAcumaticaConnection Connection { get; }

        public WorkbookOptions Options { get; }

        public string SourceAddress { get; }

        public IDrillableEntity Entity { get; }
    }
}
