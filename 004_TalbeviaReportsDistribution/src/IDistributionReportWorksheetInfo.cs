/*
 * Splits a report's worksheets into plain worksheet names to include and blueprints to
 * instantiate.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionReportWorksheetInfo
    {
        IEnumerable<string> NormalWorksheetsToInclude { get; }

        IEnumerable<IBlueprint> TemplateWorksheetsToInstantiate { get; }
    }
}
