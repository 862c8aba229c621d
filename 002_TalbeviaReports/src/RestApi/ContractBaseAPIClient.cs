/*
 * Sends a GET to an arbitrary path through a generated API's ApiClient and returns only the status
 * code and headers, with no body data. The request headers start from the Configuration's default
 * headers, so anything the configuration factory added, such as Authorization, goes with the
 * request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talbevia.Reports.Api.Client;
using System.Linq;

namespace Talbevia.Reports.RestApi
{
    public class ContractBaseAPIClient<TApi> : IContractBaseAPIClient<TApi> where TApi : IApiAccessor
    {
        private readonly TApi _api;

        public ContractBaseAPIClient(TApi api)
        {
            _api = api;
        }

        public async Task<ApiResponse<object>> GetResponseAsync(string path)
        {
            var localVarHttpContentType = _api.Configuration.ApiClient.SelectHeaderContentType(new String[] { });
            var localVarHttpHeaderAccepts = new[] {
                        "application/json",
                        "text/json"
                    };
            var localVarHttpHeaderAccept = _api.Configuration.ApiClient.SelectHeaderAccept(localVarHttpHeaderAccepts);
            
            // Copied so that adding Accept does not change the shared defaults; DefaultHeader must
            // not already hold an Accept key, or Add throws.
            var localVarHttpHeaderParams = new Dictionary<string, string>(_api.Configuration.DefaultHeader);
            if (localVarHttpHeaderAccept != null)
                localVarHttpHeaderParams.Add("Accept", localVarHttpHeaderAccept);

            RestSharp.IRestResponse localVarResponse = await _api.Configuration.ApiClient.CallApiAsync(path,
                RestSharp.Method.GET, new List<KeyValuePair<string, string>>(), null, localVarHttpHeaderParams,
                new Dictionary<string, string>(),
                new Dictionary<string, RestSharp.FileParameter>(), new Dictionary<string, string>(),
                localVarHttpContentType) as RestSharp.IRestResponse;

            // An API with an ExceptionFactory turns error responses into an exception thrown here;
            // without one, any status is returned.
            var exception = _api.ExceptionFactory?.Invoke(_api.GetType().Name, localVarResponse);
            if (exception != null)
            {
                throw exception;
            }

            int? localVarStatusCode = (int?) localVarResponse?.StatusCode;
            if (localVarStatusCode == null)
            {
                throw new Exception("Status response was null");
            }

            // Duplicate header names would make ToDictionary throw; the data argument is null
            // because the body is never deserialized.
            return new ApiResponse<object>(localVarStatusCode.Value,
                localVarResponse.Headers.ToDictionary(x => x.Name, x => string.Join(",", x.Value)), null);
        }
    }
}
