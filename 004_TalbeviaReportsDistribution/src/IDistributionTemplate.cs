/*
 * Specializes the generic template to distribution header and detail types, and adds a flag for
 * refreshing the workbook.
 */
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionTemplate : ITemplate<DistributionTemplateHeader, DistributionTemplateDetail>
    {
        bool ShouldRefreshWorkbook { get; }
    }
}
