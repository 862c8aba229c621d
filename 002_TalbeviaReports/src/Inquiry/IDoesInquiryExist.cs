/*
 * Asynchronously answers, as a boolean, whether an inquiry with the given name exists.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Inquiry
{
    public interface IDoesInquiryExist
    {
        Task<bool> GetDoesInquiryExistAsync(string inquiryName);
    }
}
