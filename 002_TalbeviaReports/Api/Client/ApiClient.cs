using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;

namespace Talbevia.Reports.Api.Client
{
    /// <summary>
    /// Sends the API classes' requests through RestSharp and converts bodies to and from JSON.
    /// </summary>
    public class ApiClient
    {
        /// <summary>
        /// Used both ways: for the bodies sent and for the bodies received.
        /// </summary>
        public JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        internal ApiClient(Configuration configuration)
        {
            Configuration = configuration;
            RestClient = new RestClient(configuration.BasePath);
        }

        internal Configuration Configuration { get; private set; }

        public RestClient RestClient { get; set; }

        /// <summary>
        /// Path parameters are put into the path as given, so a value may carry several "/"
        /// separated segments (an entity's keys). A string body goes as JSON.
        /// </summary>
        private RestRequest PrepareRequest(string path, Method method, List<KeyValuePair<string, string>> queryParams, object postBody,
            Dictionary<string, string> headerParams, Dictionary<string, string> formParams,
            Dictionary<string, FileParameter> fileParams, Dictionary<string, string> pathParams,
            string contentType)
        {
            var request = new RestRequest(path, method);

            foreach (var param in pathParams)
            {
                request.AddUrlSegment(param.Key, param.Value, false);
            }

            foreach (var param in headerParams)
            {
                request.AddHeader(param.Key, param.Value);
            }

            foreach (var param in queryParams)
            {
                request.AddQueryParameter(param.Key, param.Value);
            }

            foreach (var param in formParams)
            {
                request.AddParameter(param.Key, param.Value);
            }

            foreach (var param in fileParams)
            {
                request.AddFile(param.Value.Name, param.Value.Writer, param.Value.FileName, param.Value.ContentLength, param.Value.ContentType);
            }

            if (postBody != null)
            {
                request.AddParameter(contentType, postBody, ParameterType.RequestBody);
            }

            return request;
        }

        /// <summary>
        /// Returns the IRestResponse as an object; a failed call does not throw here, the caller's
        /// exception factory judges the response.
        /// </summary>
        public async Task<object> CallApiAsync(string path, Method method, List<KeyValuePair<string, string>> queryParams, object postBody,
            Dictionary<string, string> headerParams, Dictionary<string, string> formParams,
            Dictionary<string, FileParameter> fileParams, Dictionary<string, string> pathParams,
            string contentType)
        {
            var request = PrepareRequest(path, method, queryParams, postBody, headerParams, formParams, fileParams, pathParams, contentType);
            if (Configuration.UserAgent != null)
            {
                RestClient.UserAgent = Configuration.UserAgent;
            }
            return await RestClient.ExecuteAsync(request, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends one operation of an API class as JSON with the configuration's default headers, and
        /// throws what the exception factory makes of the response.
        /// </summary>
        internal async Task<IRestResponse> CallOperationAsync(string methodName, ExceptionFactory exceptionFactory, string path, Method method,
            object body, Dictionary<string, string> pathParams)
        {
            var headerParams = new Dictionary<string, string>(Configuration.DefaultHeader);
            var contentType = SelectHeaderContentType(new[] { "application/json", "text/json" });
            var accept = SelectHeaderAccept(new[] { "application/json", "text/json" });
            if (accept != null)
            {
                headerParams.Add("Accept", accept);
            }

            var response = (IRestResponse)await CallApiAsync(path, method, new List<KeyValuePair<string, string>>(), Serialize(body),
                headerParams, new Dictionary<string, string>(), new Dictionary<string, FileParameter>(), pathParams, contentType).ConfigureAwait(false);

            var exception = exceptionFactory?.Invoke(methodName, response);
            if (exception != null)
            {
                throw exception;
            }

            return response;
        }

        internal string Serialize(object obj)
        {
            return obj != null ? JsonConvert.SerializeObject(obj, serializerSettings) : null;
        }

        /// <summary>
        /// An empty body (as for 202 or 204) gives null.
        /// </summary>
        internal object Deserialize(IRestResponse response, Type type)
        {
            if (string.IsNullOrEmpty(response.Content))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject(response.Content, type, serializerSettings);
            }
            catch (Exception e)
            {
                throw new ApiException(500, e.Message);
            }
        }

        /// <summary>
        /// JSON if the operation accepts it, else the first type offered; "application/json" when
        /// none is offered.
        /// </summary>
        public string SelectHeaderContentType(string[] contentTypes)
        {
            if (contentTypes.Length == 0)
            {
                return "application/json";
            }

            return contentTypes.FirstOrDefault(IsJsonMime) ?? contentTypes[0];
        }

        /// <summary>
        /// JSON if accepted, else all the types joined; null when none is given.
        /// </summary>
        public string SelectHeaderAccept(string[] accepts)
        {
            if (accepts.Length == 0)
            {
                return null;
            }

            if (accepts.Contains("application/json", StringComparer.OrdinalIgnoreCase))
            {
                return "application/json";
            }

            return string.Join(",", accepts);
        }

        /// <summary>
        /// The headers of a response, a repeated header's values joined with commas.
        /// </summary>
        internal static IDictionary<string, string> GetHeaders(IRestResponse response)
        {
            return response.Headers
                .GroupBy(header => header.Name)
                .ToDictionary(group => group.Key, group => string.Join(",", group.Select(header => header.Value)));
        }

        private static bool IsJsonMime(string mime)
        {
            return mime.StartsWith("application/json", StringComparison.OrdinalIgnoreCase)
                || mime.StartsWith("text/json", StringComparison.OrdinalIgnoreCase);
        }
    }
}
