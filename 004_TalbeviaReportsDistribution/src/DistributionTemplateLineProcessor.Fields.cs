using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;
using Talbevia.Reports.ExcelInterop.ZeroesHiding;

namespace Talbevia.Reports.Distribution
{
    public partial class DistributionTemplateLineProcessor
    {
        private readonly IAutoHideZeroRangesProcessor _autoHideZeroRanges;
        private readonly ICopyWorkbook _copyWorkbook;
        private readonly IReapplyAllFilters _reapplyAllFilters;
        private readonly IRefreshAllPivotTables _refreshAllPivotTables;
        private readonly IDistributionReportCalculationEventInterceptor _interceptor;
    }
}
