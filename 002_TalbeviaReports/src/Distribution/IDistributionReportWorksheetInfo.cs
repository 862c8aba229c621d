/*
 * Lists which ordinary worksheets a distribution report keeps and which template worksheets it
 * instantiates.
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
