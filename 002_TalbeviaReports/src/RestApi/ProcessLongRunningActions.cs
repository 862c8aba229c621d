/*
 * Runs an API action that may finish asynchronously and waits for it to complete. While the server
 * answers 202 Accepted, it polls the URL in the Location header every half second through an API
 * client built from the same accessor. The action must end with 204 No Content, and waiting more
 * than 30 seconds throws TimeoutException.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Reports.Api.Client;

namespace Talbevia.Reports.RestApi
{
    public class ProcessLongRunningActions<TApi> : IProcessLongRunningActions<TApi> where TApi : IApiAccessor
    {
        private readonly TApi _api;
        private readonly IContractBaseAPIClient<TApi> _apiClient;
        private readonly IParseLocation _parseLocation;
        private readonly Core.Util.ICurrentMomentService _currentMoment;

        public ProcessLongRunningActions(TApi api, Func<TApi, IContractBaseAPIClient<TApi>> apiClientFactory, IParseLocation parseLocation, Core.Util.ICurrentMomentService currentMoment)
        {
            _api = api;
            _apiClient = apiClientFactory(api);
            _parseLocation = parseLocation;
            _currentMoment = currentMoment;
        }

        public async Task ProcessLongRunningAction(Func<TApi, Task<ApiResponse<object>>> invokeAsyncActionWithHttpInfo)
        {
            var response = await invokeAsyncActionWithHttpInfo(_api);
            // The clock starts after the first response, so time spent in the initial call is not
            // counted.
            var start = _currentMoment.GetUtcNow();
            while ((HttpStatusCode)response.StatusCode == HttpStatusCode.Accepted)
            {
                // Checked before each wait. With constant 202 replies this gives roughly 60 polls
                // before the timeout.
                if ((_currentMoment.GetUtcNow() - start).TotalSeconds > 30)
                {
                    throw new TimeoutException();
                }
                await Task.Delay(500);
                // Each poll follows the newest Location header, reduced by RemoveBasePathParts to
                // a path relative to the entity endpoint.
                response = await _apiClient.GetResponseAsync(_parseLocation.RemoveBasePathParts(response.Headers["Location"]));
            }

            // Any final status other than 204, such as 200, counts as failure.
            if ((HttpStatusCode)response.StatusCode != HttpStatusCode.NoContent)
            {
                throw new InvalidOperationException("Invalid action result: " + response.StatusCode);
            }
        }
    }
}
