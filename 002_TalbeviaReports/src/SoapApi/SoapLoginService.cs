using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Talbevia.Reports.AcumaticaSoap;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.SoapApi
{
    /// <summary>
    /// Signs in to the screen-based SOAP service of the connection ({Url}/Soap/.asmx) with its user
    /// and password. The session lives in the cookies of the returned client, which the caller logs
    /// out through.
    /// </summary>
    public class SoapLoginService : ILoginSoap
    {
        private const string ScreenServicePath = "Soap/.asmx";

        public async Task<ScreenSoap> LoginAsync(IAcumaticaConnection connection)
        {
            var address = new Uri(new Uri(connection.Url.EnsureTrailingSlash()), ScreenServicePath);
            var binding = new BasicHttpBinding(address.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
            {
                // The session cookie set by Login has to go with every later call of this client.
                AllowCookies = true,
                // Exports and submit results easily pass the 64 KB default.
                MaxReceivedMessageSize = int.MaxValue,
            };
            var screen = new ScreenSoapClient(binding, new EndpointAddress(address));

            var result = await screen.LoginAsync(GetLoginName(connection), connection.Password);
            if (result.Code != ErrorCode.OK)
            {
                throw new TalbeviaException(result.Message);
            }

            return screen;
        }

        /// <summary>
        /// On a multi-tenant site the tenant goes with the user name, as "user@tenant".
        /// </summary>
        private static string GetLoginName(IAcumaticaConnection connection) =>
            connection.MultiTenantSite && !string.IsNullOrEmpty(connection.Tenant)
                ? connection.Username + "@" + connection.Tenant
                : connection.Username;
    }
}
