using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution
{
    public partial class DistributionReportParameterizer
    {
        private readonly IFindNamedRange _findNamedRange;
    }
}
