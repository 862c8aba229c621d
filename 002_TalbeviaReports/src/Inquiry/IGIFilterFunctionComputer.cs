/*
 * Asynchronously computes a string result for a named inquiry from a set of column restrictions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Inquiry
{
    public interface IGIFilterFunctionComputer
    {
        Task<string> ComputeAsync(string inquiryName, IEnumerable<IGIFilterColumnRestriction> filtersAndCriteria);
    }
}
