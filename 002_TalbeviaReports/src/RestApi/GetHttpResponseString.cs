/*
 * Reads a URI's body as a string with a GET sent under the configured retry policy. Each attempt
 * enters the concurrent-request scope and sends its own request with a fresh Authorization header.
 * GetAsync wraps any final failure in TalbeviaWebException, while FindAsync turns any failure into
 * null.
 */
using Polly;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Connection;

namespace Talbevia.Reports.RestApi
{
    public class GetHttpResponseString : IGetHttpResponseString
    {
        private readonly HttpClient _httpClient;
        private readonly IGetAuthorizationHeader _getAuthorizationHeader;
        private readonly IAsyncPolicy _retryPolicy;
        private readonly IConcurrentAcumaticaRequestScope _concurrentAcumaticaRequestScope;

        public GetHttpResponseString(
            HttpClient httpClient,
            IGetAuthorizationHeader getAuthorizationHeader,
            IAsyncPolicy retryPolicy,
            IConcurrentAcumaticaRequestScope concurrentAcumaticaRequestScope)
        {
            _httpClient = httpClient;
            _getAuthorizationHeader = getAuthorizationHeader;
            _retryPolicy = retryPolicy;
            _concurrentAcumaticaRequestScope = concurrentAcumaticaRequestScope;
        }

        public async Task<string> FindAsync(string uri)
        {
            try
            {
                return await GetAsync(uri);
            }
            catch
            {
                // Any failure, including the wrapped exception from GetAsync, gives null, so
                // callers cannot tell a missing resource from a network error.
                return null;
            }
        }

        public async Task<string> GetAsync(string uri)
        {
            try
            {
                return await _retryPolicy
                    .ExecuteAsync(async () =>
                    {
                        // The scope is entered inside each attempt and left when that attempt
                        // ends, so it is not held during the policy's waits between attempts.
                        using (await _concurrentAcumaticaRequestScope.EnterAsync())
                        {
                            // A new HttpRequestMessage is built per attempt because a sent request
                            // cannot be resent. Reading the header each time picks up a changed
                            // token.
                            var request = new HttpRequestMessage(HttpMethod.Get, uri);
                            request.Headers.Add("Authorization", _getAuthorizationHeader.GetAuthorizationHeader());
                            var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

                            if (!response.IsSuccessStatusCode)
                            {
                                // The failed response is disposed before throwing, because the
                                // exception carries only the status code.
                                response.Dispose();
                                throw new HttpNonSuccessStatusCodeException(response.StatusCode);
                            }

                            if (response.Content == null)
                            {
                                throw new HttpNullContentException();
                            }

                            return await response.Content.ReadAsStringAsync();
                        }
                    });
            }
            catch (Exception ex)
            {
                // The URI is attached so the error names the address that failed after retries.
                throw new TalbeviaWebException("Failed to read from URI", uri, ex);
            }
        }
    }
}
