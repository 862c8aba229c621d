using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution
{
    public partial class RunDistributionListOnStartupIfNeeded
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IFindWorksheet _findWorksheet;
    }
}
