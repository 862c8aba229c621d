/*
 * Authenticates Graph requests with a fixed bearer token given at construction; it never acquires
 * or refreshes tokens itself.
 */
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Authentication;

namespace Talbevia.NX.Tools.Distribution;

internal class MicrosoftGraphCustomAuthenticationProvider : IAuthenticationProvider
{
    private readonly string _accessToken;
    public MicrosoftGraphCustomAuthenticationProvider(string accessToken)
    {
        _accessToken = accessToken;
    }

    /// <summary>
    /// Sets the same bearer header for callers that pass a plain HttpRequestMessage.
    /// </summary>
    public Task AuthenticateRequestAsync(System.Net.Http.HttpRequestMessage request)
    {
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Kiota path: replaces any existing Authorization header with 'Bearer ' plus the token. The
    /// context dictionary and cancellation token are ignored.
    /// </summary>
    public Task AuthenticateRequestAsync(RequestInformation request, System.Collections.Generic.Dictionary<string, object> additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
    {
        request.Headers["Authorization"] = new System.Collections.Generic.List<string> { "Bearer " + _accessToken };

        return Task.CompletedTask;
    }
}
