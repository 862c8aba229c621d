/*
 * Input for parameterization: the instantiated blueprints plus parameters shared across the whole
 * workbook.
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
