/*
 * Builds the REST client Configuration used by the generated API classes. Create starts from a
 * fresh Configuration and applies, in order, the optional cookie container, a fixed user agent,
 * UTC date handling for JSON, a base path rebuilt on the connection's URL, and a default
 * Authorization header. SetBasePath has to read the Configuration's default BasePath before
 * overwriting it, because that default supplies the path tail that is kept.
 */
using System.Linq;
using System.Net;
using Flurl;
using Newtonsoft.Json;
using Talbevia.Reports.Api.Client;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.RestApi
{
    public class ApiClientConfigurationFactory : IApiClientConfigurationFactory
    {
        public ApiClientConfigurationFactory(AcumaticaConnection connection, IGetAuthorizationHeader getAuthorizationHeader)
        {
            _connection = connection;
            _getAuthorizationHeader = getAuthorizationHeader;
        }

        public Configuration Create(CookieContainer cookieContainer)
        {
            var configuration = new Configuration();
            SetCookieContainerIfNeeded(configuration, cookieContainer);
            SetUserAgent(configuration);
            EnsureUtcZoneHandling(configuration);
            SetBasePath(configuration, _connection);
            SetupAuthorizationHeader(configuration);
            return configuration;
        }

        /// <summary>
        /// Keeps the default BasePath from its "entity/" segment onwards (matched
        /// case-insensitively) and appends that tail to connection.Url. For example, segments "/",
        /// "x/", "entity/", "Endpoint/", "V" give index 2, so the result is connection.Url followed
        /// by entity/Endpoint/V. If no segment matches, FindIndex returns -1 and Skip(-1) keeps
        /// every segment.
        /// </summary>
        private static void SetBasePath(Configuration configuration, AcumaticaConnection connection)
        {
            var segments = new System.Uri(configuration.BasePath).Segments.ToArray();

            var index = System.Array.FindIndex(segments, segment => segment.Equals("entity/", System.StringComparison.OrdinalIgnoreCase));

            configuration.BasePath = new Url(connection.Url).AppendPathSegments(segments.Skip(index));
        }

        private void SetupAuthorizationHeader(Configuration configuration)
        {
            // The header value is fetched once, here, so every request made with this
            // Configuration sends that same value.
            var authorization = _getAuthorizationHeader.GetAuthorizationHeader();
            configuration.AddDefaultHeader("Authorization", authorization);
        }

        private static void EnsureUtcZoneHandling(Configuration configuration)
        {
            configuration.ApiClient.serializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
        }

        private static void SetUserAgent(Configuration configuration)
        {
            configuration.UserAgent = "Talbevia-Reports";
        }

        private static void SetCookieContainerIfNeeded(Configuration configuration, CookieContainer cookieContainer)
        {
            // A null container leaves the RestClient's own cookie handling as it is.
            if (cookieContainer != null)
            {
                configuration.ApiClient.RestClient.CookieContainer = cookieContainer;
            }
        }

        private readonly AcumaticaConnection _connection;
        private readonly IGetAuthorizationHeader _getAuthorizationHeader;
    }
}
