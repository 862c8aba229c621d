using System.Threading.Tasks;
using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// After GIFILTER has computed a filter for an inquiry, the workbook is given options for the
    /// inquiry if it has none yet, so the inquiry is listed and refreshed with the workbook's others.
    /// </summary>
    public class GIFilterFunctionSideEffects : IGIFilterFunctionSideEffects
    {
        private readonly IGetInquiryOption _getInquiryOption;

        public GIFilterFunctionSideEffects(IGetInquiryOption getInquiryOption)
        {
            _getInquiryOption = getInquiryOption;
        }

        public async Task OnAfterComputeAsync(IFunctionComputationContext computationContext, string inquiryName)
        {
            await _getInquiryOption.GetOrAddAsync(computationContext.Connection, computationContext.WorkbookName, inquiryName);
        }
    }
}
