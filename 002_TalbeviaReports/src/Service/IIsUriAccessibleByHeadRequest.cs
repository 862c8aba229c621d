/*
 * Declares a check of whether a URI answers successfully, with an enum choosing whether the
 * Authorization header is sent.
 */
using System.Threading.Tasks;
using Talbevia.Reports.RestApi;

namespace Talbevia.Reports.Service
{
    public enum AuthorizationHeadersUsage
    {
        Include,
        DoNotInclude
    }

    public interface IIsUriAccessibleByHeadRequest
    {
        Task<bool> IsAccessibleAsync(string uri, AuthorizationHeadersUsage authorizationHeadersUsage);
    }
}
