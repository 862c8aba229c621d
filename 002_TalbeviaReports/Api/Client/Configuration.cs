using System;
using System.Collections.Generic;

namespace Talbevia.Reports.Api.Client
{
    /// <summary>
    /// Where and how the API classes call the endpoint: the base path, the headers sent with every
    /// request, the user agent, and the ApiClient that sends them.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The path the endpoint was generated for. Only its part from "entity/" onward means
        /// anything; callers put their server's URL in front of it.
        /// </summary>
        private const string GeneratedBasePath = "http://localhost/entity/Talbevia/18.200.001";

        /// <summary>
        /// A status of 400 or more fails with the response body as the error content; no response
        /// at all (status 0) fails with the transport's error message.
        /// </summary>
        internal static readonly ExceptionFactory DefaultExceptionFactory = (methodName, response) =>
        {
            var status = (int)response.StatusCode;
            if (status >= 400)
            {
                return new ApiException(status, $"Error calling {methodName}: {response.Content}", response.Content);
            }
            if (status == 0)
            {
                return new ApiException(status, $"Error calling {methodName}: {response.ErrorMessage}", response.ErrorMessage);
            }
            return null;
        };

        private string _basePath;
        private ApiClient _apiClient;

        public Configuration()
        {
            BasePath = GeneratedBasePath;
            DefaultHeader = new Dictionary<string, string>();
        }

        /// <summary>
        /// Setting it also moves the ApiClient's RestClient, if one was made already, to the new
        /// path.
        /// </summary>
        public virtual string BasePath
        {
            get { return _basePath; }
            set
            {
                _basePath = value;
                if (_apiClient != null)
                {
                    _apiClient.RestClient.BaseUrl = new Uri(_basePath);
                }
            }
        }

        /// <summary>
        /// Made on first use, for the base path set at that moment.
        /// </summary>
        public virtual ApiClient ApiClient
        {
            get
            {
                if (_apiClient == null)
                {
                    _apiClient = new ApiClient(this);
                }
                return _apiClient;
            }
        }

        public virtual IDictionary<string, string> DefaultHeader { get; set; }

        public virtual string UserAgent { get; set; }

        /// <summary>
        /// Adds the header to every request, replacing an earlier value of the same header.
        /// </summary>
        public void AddDefaultHeader(string key, string value)
        {
            DefaultHeader[key] = value;
        }
    }
}
