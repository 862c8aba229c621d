namespace Talbevia.Reports.Service
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Talbevia.Reports.Connection;
    using Talbevia.Reports.ErrorHandling;
    using Talbevia.Reports.Inquiry;
    using Talbevia.Reports.Properties;
    using Talbevia.Reports.RestApi;
    using Talbevia.Reports.Core.ErrorHandling;
    using Talbevia.Reports.ExcelInterop.Connection;

    /// <summary>
    /// Reads the rows of an entity type from the generic inquiry its AcumaticaEntity attribute
    /// names, over the connection's OData v3 service as JSON, with the given $filter (OData v3
    /// syntax: datetime'...' and binary'...' literals, conditions joined with "and"). Requests
    /// carry the connection's Basic or Bearer authorization. Each JSON row is turned into an
    /// object of the type by its property names; pages the server links to are read as well.
    /// </summary>
    public class AcumaticaODataProvider : IDataProvider
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IGetHttpResponseString _getHttpResponseString;
        private readonly IHasUserDefinedInquiryFilterAsyncLocalContext _hasUserDefinedInquiryFilter;

        public AcumaticaODataProvider(IAcumaticaConnection connection, IGetHttpResponseString getHttpResponseString,
            IHasUserDefinedInquiryFilterAsyncLocalContext hasUserDefinedInquiryFilter)
        {
            _connection = connection;
            _getHttpResponseString = getHttpResponseString;
            _hasUserDefinedInquiryFilter = hasUserDefinedInquiryFilter;
        }

        public async Task<IEnumerable<object>> LoadAsync(Type objectType, string filter)
        {
            var inquiryName = objectType.GetCustomAttribute<AcumaticaEntityAttribute>().Endpoint;
            var inquiryUri = _connection.ODataBaseUrl + Uri.EscapeDataString(inquiryName);
            var requestUri = inquiryUri + "?$format=json";
            if (!string.IsNullOrEmpty(filter))
                requestUri += "&$filter=" + Uri.EscapeDataString(filter);

            var serializer = JsonSerializer.Create(new JsonSerializerSettings { Culture = CultureInfo.InvariantCulture, DateParseHandling = DateParseHandling.None });
            var rows = new List<object>();

            for (var pageUri = requestUri; pageUri != null;)
            {
                var response = await GetResponseAsync(inquiryName, inquiryUri, pageUri);
                JObject document;
                try
                {
                    using (var reader = new JsonTextReader(new StringReader(response)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                        document = JObject.Load(reader);

                    if (!(document["value"] is JArray values))
                        throw new JsonReaderException("The response has no \"value\" array.");

                    rows.AddRange(values.Select(row => row.ToObject(objectType, serializer)));
                }
                catch (Exception e) when (e is JsonException || e is InvalidCastException || e is FormatException)
                {
                    throw new TalbeviaException(Resources.LoadODataResponseException, e);
                }

                var nextLink = (string)(document["odata.nextLink"] ?? document["@odata.nextLink"]);
                pageUri = nextLink == null ? null : new Uri(new Uri(pageUri), nextLink).AbsoluteUri;
            }

            return rows;
        }

        /// <summary>
        /// A server that cannot answer a filter may answer NotFound: the error then tells a filter
        /// too long for the server's query string limit, or, for a filter the user wrote, that the
        /// filter may be unsupported as well.
        /// </summary>
        private async Task<string> GetResponseAsync(string inquiryName, string inquiryUri, string requestUri)
        {
            try
            {
                return await _getHttpResponseString.GetAsync(requestUri);
            }
            catch (TalbeviaWebException e) when (e.InnerException is HttpNonSuccessStatusCodeException statusCodeException)
            {
                switch (statusCodeException.HttpStatusCode)
                {
                    case HttpStatusCode.NotFound when new Uri(requestUri).Query.Length > Constants.DefaultIISMaximumQueryStringLimit:
                        throw new TalbeviaException(string.Format(Resources.P0ReturnedNotFoundProbablyTooBigFilter, inquiryUri), e);
                    case HttpStatusCode.NotFound when _hasUserDefinedInquiryFilter.HasUserDefinedFilter:
                        throw new TalbeviaException(string.Format(Resources.P0CouldNotRecognizeOdataSyntaxUnsupportedFilter, inquiryUri), e);
                    case HttpStatusCode.Unauthorized:
                    case HttpStatusCode.Forbidden:
                        throw new TalbeviaException(string.Format(Resources.P1RefusedToProvideDataFromP0UsingCredentialsEnsureAccessRights, _connection.Url, inquiryName, _connection.Username), e);
                    default:
                        throw new TalbeviaException(string.Format(Resources.ReadFromInquiryP0GenericError, _connection.Tenant, inquiryName), e);
                }
            }
        }
    }
}
