/*
 * Checks whether a URI answers with a success status and returns true or false instead of
 * throwing. It sends a GET under the retry policy and the refresh cancellation token, reading only
 * the headers, with the Authorization header optional. Any failure, cancellation or non-success
 * status after retries gives false.
 */
using Polly;
using System.Net.Http;
using System.Threading.Tasks;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.RestApi
{
    public class IsUriAccessibleByHeadRequestService : IIsUriAccessibleByHeadRequest
    {
        private readonly IAsyncPolicy _retryPolicy;
        private readonly IGetAuthorizationHeader _getAuthorizationHeader;
        private readonly IRefreshCancellationManager _cancellationManager;
        private readonly HttpClient _httpClient;

        public IsUriAccessibleByHeadRequestService(
            IAsyncPolicy retryPolicy,
            IGetAuthorizationHeader getAuthorizationHeader,
            IRefreshCancellationManager cancellationManager,
            HttpClient httpClient)
        {
            _retryPolicy = retryPolicy;
            _getAuthorizationHeader = getAuthorizationHeader;
            _cancellationManager = cancellationManager;
            _httpClient = httpClient;
        }

        private async Task<bool> IsAccessibleAsync(string uri, bool shouldIncludeAuthorizationHeaders)
        {
            try
            {
                await _retryPolicy
                    .ExecuteAsync(async () =>
                    {
                        // Built per attempt, since a request message cannot be sent twice. The
                        // header is added only when the caller asked for it.
                        var request = new HttpRequestMessage(HttpMethod.Get, uri);

                        if (shouldIncludeAuthorizationHeaders)
                        {
                            request.Headers.Add("Authorization", _getAuthorizationHeader.GetAuthorizationHeader());
                        }

                        // ResponseHeadersRead returns once headers arrive, so the body is never
                        // downloaded. The using declaration disposes the response at the end of
                        // each attempt.
                        using var response = await _httpClient
                            .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _cancellationManager.Token);

                        if (!response.IsSuccessStatusCode)
                        {
                            // Throwing hands the non-success status to the retry policy. The outer
                            // catch maps it to false once attempts are exhausted.
                            throw new HttpNonSuccessStatusCodeException(response.StatusCode);
                        }
                    });

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Include maps to true. DoNotInclude, or any other value, sends no header.
        /// </summary>
        public Task<bool> IsAccessibleAsync(string uri, AuthorizationHeadersUsage authorizationHeadersUsage)
            => IsAccessibleAsync(uri, authorizationHeadersUsage == AuthorizationHeadersUsage.Include);
    }
}
