/*
 * Settable container for RunAsync's inputs: named workbook-level values and the instantiated
 * blueprints whose worksheets receive parameters.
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
