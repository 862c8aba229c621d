/*
 * Disposable provider that asynchronously yields an inquiry cache object for a given option set
 * and filter string.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Inquiry.Caching
{
    public interface IGetInquiryCache : IDisposable
    {
        Task<IInquiryCache> GetOrAddAsync(IInquiryOptionSet options, string filter);
    }
}
