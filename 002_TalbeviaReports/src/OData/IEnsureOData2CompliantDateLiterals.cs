/*
 * Asynchronously rewrites a filter clause for a given OData endpoint and returns the converted
 * text.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.OData
{
    public interface IEnsureOData2CompliantDateLiterals
    {
        Task<string> ConvertAsync(string odataEndpoint, string filterClause);
    }
}
