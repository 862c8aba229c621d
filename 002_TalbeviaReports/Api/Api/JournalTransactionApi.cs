using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using Talbevia.Reports.Api.Client;
using Talbevia.Reports.Api.Model;

namespace Talbevia.Reports.Api.Api
{
    /// <summary>
    /// GL batches of the endpoint.
    /// </summary>
    public interface IJournalTransactionApi : IApiAccessor
    {
        /// <summary>
        /// Creates the batch, or updates the one its keys or id name; returns the batch as saved.
        /// </summary>
        Task<JournalTransaction> JournalTransactionPutEntityAsync(JournalTransaction entity);

        /// <summary>
        /// Starts the release. The server answers 202 Accepted with a Location to poll until it
        /// answers 204 No Content.
        /// </summary>
        Task<ApiResponse<object>> JournalTransactionInvokeActionReleaseJournalTransactionAsyncWithHttpInfo(ReleaseJournalTransaction invokeAction);

        /// <summary>
        /// Deletes the batch whose key values are given, in key order ("GL/000123" or "GL", "000123").
        /// </summary>
        Task JournalTransactionDeleteByKeysAsync(List<string> ids);
    }

    public class JournalTransactionApi : IJournalTransactionApi
    {
        public JournalTransactionApi(Configuration configuration)
        {
            Configuration = configuration;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public Configuration Configuration { get; set; }

        public ExceptionFactory ExceptionFactory { get; set; }

        public async Task<JournalTransaction> JournalTransactionPutEntityAsync(JournalTransaction entity)
        {
            var response = await Configuration.ApiClient.CallOperationAsync("JournalTransactionPutEntity", ExceptionFactory,
                "/JournalTransaction", Method.PUT, entity, new Dictionary<string, string>()).ConfigureAwait(false);

            return (JournalTransaction)Configuration.ApiClient.Deserialize(response, typeof(JournalTransaction));
        }

        public async Task<ApiResponse<object>> JournalTransactionInvokeActionReleaseJournalTransactionAsyncWithHttpInfo(ReleaseJournalTransaction invokeAction)
        {
            var response = await Configuration.ApiClient.CallOperationAsync("JournalTransactionInvokeActionReleaseJournalTransaction", ExceptionFactory,
                "/JournalTransaction/ReleaseJournalTransaction", Method.POST, invokeAction, new Dictionary<string, string>()).ConfigureAwait(false);

            return new ApiResponse<object>((int)response.StatusCode, ApiClient.GetHeaders(response), null);
        }

        public async Task JournalTransactionDeleteByKeysAsync(List<string> ids)
        {
            var pathParams = new Dictionary<string, string> { { "ids", string.Join("/", ids) } };
            await Configuration.ApiClient.CallOperationAsync("JournalTransactionDeleteByKeys", ExceptionFactory,
                "/JournalTransaction/{ids}", Method.DELETE, null, pathParams).ConfigureAwait(false);
        }
    }
}
