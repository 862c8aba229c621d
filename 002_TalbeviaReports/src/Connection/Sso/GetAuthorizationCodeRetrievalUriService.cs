using Flurl;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Connection.Sso
{
    /// <summary>
    /// The connection's sign-in page: the server's authorize address asking for an authorization
    /// code for the add-in's client, to be sent to the redirect address.
    /// </summary>
    public class GetAuthorizationCodeRetrievalUriService : IGetAuthorizationCodeRetrievalUri
    {
        private readonly IAcumaticaConnection _connection;
        private readonly ISsoSettings _ssoSettings;

        public GetAuthorizationCodeRetrievalUriService(IAcumaticaConnection connection, ISsoSettings ssoSettings)
        {
            _connection = connection;
            _ssoSettings = ssoSettings;
        }

        /// <summary>
        /// offline_access asks for a refresh token along with the access token.
        /// </summary>
        public string Uri => new Url(_connection.Url)
            .AppendPathSegments("identity", "connect", "authorize")
            .SetQueryParams(new
            {
                response_type = "code",
                client_id = $"{_ssoSettings.ClientId}@{_connection.Tenant}",
                redirect_uri = _ssoSettings.RedirectUri,
                scope = "api offline_access",
            })
            .ToString();
    }
}
