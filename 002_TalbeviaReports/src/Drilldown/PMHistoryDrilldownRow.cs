/*
 * Pairs a project history record with a Subtract flag as a drillable entity; unlike the GL row, it
 * carries no period, date or status filters.
 */
using Talbevia.Reports.Data;

namespace Talbevia.Reports.Drilldown
{
    internal static class PMHistoryDrilldownExtensions
    {
        public static PMHistoryDrilldownRow ToDrilldownRow(this PMHistory history, bool subtract)
        {
            return new PMHistoryDrilldownRow
            {
                History = history,
                Subtract = subtract
            };
        }
    }

    internal class PMHistoryDrilldownRow : IDrillableEntity
    {
        public PMHistory History { get; set; }

        public bool Subtract { get; set; }
    }
}
