/*
 * Asynchronously lists the column names of a named inquiry that qualify as smart-refresh
 * candidates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Inquiry
{
    public interface IGetGISmartRefreshCandidates
    {
        Task<IEnumerable<string>> GetSmartRefreshCandidateColumnNamesAsync(string inquiryName);
    }
}
