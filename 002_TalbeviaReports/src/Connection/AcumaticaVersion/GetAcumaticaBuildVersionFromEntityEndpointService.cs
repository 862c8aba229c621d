using System;
using System.Threading.Tasks;
using Flurl;
using Newtonsoft.Json;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.RestApi;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// Reads the build version the server reports at {Url}/entity, for example "20.114.0020".
    /// </summary>
    public class GetAcumaticaBuildVersionFromEntityEndpointService : IGetAcumaticaBuildVersionFromEntityEndpoint
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IGetHttpResponseString _getHttpResponseString;

        public GetAcumaticaBuildVersionFromEntityEndpointService(IAcumaticaConnection connection, IGetHttpResponseString getHttpResponseString)
        {
            _connection = connection;
            _getHttpResponseString = getHttpResponseString;
        }

        /// <summary>
        /// Null when the endpoint can't be read or its answer carries no version that parses.
        /// </summary>
        public async Task<Version> TryGetVersionAsync()
        {
            var response = await _getHttpResponseString.FindAsync(Url.Combine(_connection.Url, "entity"));

            if (response == null)
            {
                return null;
            }

            EntityResponse entityResponse;

            try
            {
                entityResponse = JsonConvert.DeserializeObject<EntityResponse>(response);
            }
            catch (JsonException)
            {
                return null;
            }

            return Version.TryParse(entityResponse?.Version?.AcumaticaBuildVersion, out var version) ? version : null;
        }
    }
}
