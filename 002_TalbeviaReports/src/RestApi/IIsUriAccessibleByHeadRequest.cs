/*
 * Asynchronously checks whether a URI is accessible by a HEAD request, either with or without
 * authorization headers.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.RestApi
{
    public interface IIsUriAccessibleByHeadRequest
    {
        Task<bool> IsAccessibleAsync(string uri, AuthorizationHeadersUsage authorizationHeadersUsage);
    }
}
