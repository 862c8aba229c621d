using Talbevia.Reports.ExcelInterop.OutlookInterop;

namespace Talbevia.Reports.Distribution
{
	public partial class DistributionDefaultEmailSender
	{
		private readonly IGetOutlookApplication _getOutlookApplication;
	}
}
