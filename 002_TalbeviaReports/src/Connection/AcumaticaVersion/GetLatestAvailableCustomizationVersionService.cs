using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace Talbevia.Reports.Connection.AcumaticaVersion
{
    /// <summary>
    /// Reads the number of the latest customization project published for download, which the file
    /// at Constants.LatestAvailableCustomizationProjectVersionInfoUri holds as its only content.
    /// </summary>
    public class GetLatestAvailableCustomizationVersionService : IGetLatestAvailableCustomizationVersion
    {
        private readonly HttpClient _httpClient;

        public GetLatestAvailableCustomizationVersionService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Null when the file can't be read or holds no whole number. The request goes without the
        /// connection's credentials, as the file is not on the ERP server.
        /// </summary>
        public async Task<int?> FindAsync()
        {
            string content;

            try
            {
                content = await _httpClient.GetStringAsync(Constants.LatestAvailableCustomizationProjectVersionInfoUri);
            }
            catch
            {
                return null;
            }

            return int.TryParse(content?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var version) ? version : (int?)null;
        }
    }
}
