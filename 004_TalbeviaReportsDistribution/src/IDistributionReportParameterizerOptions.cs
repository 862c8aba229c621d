/*
 * Bundles the inputs for parameterizing a workbook: the blueprint instances, plus workbook-level
 * parameters keyed by string with object values.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionReportParameterizerOptions
    {
        IEnumerable<IBlueprintInstance> InstantiatedBlueprints { get; }

        IReadOnlyDictionary<string, object> WorkbookLevelParameters { get; }
    }
}
