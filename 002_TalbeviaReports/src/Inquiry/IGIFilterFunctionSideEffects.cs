/*
 * Async hook that receives the function computation context and the inquiry name and returns no
 * result.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports.Inquiry
{
    public interface IGIFilterFunctionSideEffects
    {
        Task OnAfterComputeAsync(IFunctionComputationContext computationContext, string inquiryName);
    }
}
