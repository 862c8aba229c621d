/*
 * Asynchronously fetches an untyped API response for a path. The client is generic over an API
 * accessor type.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Api.Client;

namespace Talbevia.Reports.RestApi
{
    public interface IContractBaseAPIClient<TApi>
        where TApi : IApiAccessor
    {
        Task<ApiResponse<object>> GetResponseAsync(string path);
    }
}
