using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution
{
    public partial class DistributionTemplateManager
    {
        private readonly IAddWorksheet _addWorksheet;
        private readonly IGetActiveSheet _getActiveSheet;
        private readonly IGetActiveWorkbook _getActiveWorkbook;
        private readonly IDistributionReportCalculationEventInterceptor _interceptor;
    }
}
