/*
 * Input for the parameterizer: workbook-level values keyed by named range, plus blueprint
 * instances that carry worksheet-level values.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
    public class DistributionReportParameterizerOptions : IDistributionReportParameterizerOptions
    {
        public IEnumerable<IBlueprintInstance> InstantiatedBlueprints { get; set; }

        public IReadOnlyDictionary<string, object> WorkbookLevelParameters { get; set; }
    }
}
