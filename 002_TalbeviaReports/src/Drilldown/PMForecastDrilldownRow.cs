/*
 * Pairs a project forecast detail with a Subtract flag as a drillable entity, with a
 * ToDrilldownRow extension that builds one directly from the detail.
 */
using Talbevia.Reports.Data;

namespace Talbevia.Reports.Drilldown
{
    internal class PMForecastDrilldownRow : IDrillableEntity
    {
        public PMForecastDetail Forecast { get; set; }

        public bool Subtract { get; set; }
    }

    internal static class PMForecastDrilldownExtensions
    {
        public static PMForecastDrilldownRow ToDrilldownRow(this PMForecastDetail forecast, bool subtract)
        {
            return new PMForecastDrilldownRow
            {
                Forecast = forecast,
                Subtract = subtract
            };
        }
    }
}
