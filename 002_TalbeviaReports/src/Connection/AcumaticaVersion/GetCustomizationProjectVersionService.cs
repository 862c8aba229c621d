using System.Linq;
using System.Threading.Tasks;
using Flurl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.RestApi;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// Reads the installed customization project's version from the generic inquiry the project
    /// brings along (Constants.CustomizationProjectVersionInquiryName), over the connection's OData
    /// service.
    /// </summary>
    public class GetCustomizationProjectVersionService : IGetCustomizationProjectVersion
    {
        private const string VersionFieldName = "Version";

        private readonly IAcumaticaConnection _connection;
        private readonly IGetHttpResponseString _getHttpResponseString;

        public GetCustomizationProjectVersionService(IAcumaticaConnection connection, IGetHttpResponseString getHttpResponseString)
        {
            _connection = connection;
            _getHttpResponseString = getHttpResponseString;
        }

        /// <summary>
        /// Null when the inquiry can't be read (it doesn't exist without the customization project)
        /// or has no version in it. When it lists several rows, the highest version is taken.
        /// </summary>
        public async Task<int?> FindAsync()
        {
            var uri = Url.Combine(_connection.ODataBaseUrl, Constants.CustomizationProjectVersionInquiryName) + "?$format=json";
            var response = await _getHttpResponseString.FindAsync(uri);

            if (response == null)
            {
                return null;
            }

            JArray rows;

            try
            {
                rows = JObject.Parse(response)["value"] as JArray;
            }
            catch (JsonException)
            {
                return null;
            }

            return rows?
                .OfType<JObject>()
                .Select(row => (int?)row[VersionFieldName])
                .Max();
        }
    }
}
