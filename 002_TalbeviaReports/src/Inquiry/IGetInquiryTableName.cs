/*
 * Derives table names for inquiries in two ways: a synchronous prefix from the inquiry name alone,
 * and an asynchronous full name from an option set plus a filter.
 */
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Inquiry
{
    public interface IGetInquiryTableName
    {
        string GetTableNamePrefix(string inquiryName);
        Task<string> GetTableNameAsync(IInquiryOptionSet inquiryOptionSet, string filter);
    }
}
