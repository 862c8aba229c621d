using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Connection.Sso;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.RestApi;

namespace Talbevia.Reports.Service
{
    /// <summary>
    /// Keeps the connection's OAuth principal: gets it for an authorization code at the server's
    /// token endpoint, and gets a new one for the refresh token when the access token expires.
    /// </summary>
    public class AuthorizationCodeFlowPrincipalManager : IAuthorizationCodeFlowPrincipalManager
    {
        private const string TokenResourcePath = "/identity/connect/token";

        /// <summary>
        /// A token this close to its expiry is refreshed already, so it doesn't expire during the
        /// requests that follow.
        /// </summary>
        private static readonly TimeSpan ExpirationMargin = TimeSpan.FromMinutes(1);

        private readonly object _refreshLock = new object();
        private readonly AcumaticaConnection _connection;
        private readonly ISsoSettings _ssoSettings;
        private readonly IRestClientFactory _restClientFactory;
        private readonly IRestRequestFactory _restRequestFactory;

        public AuthorizationCodeFlowPrincipalManager(
            AcumaticaConnection connection,
            ISsoSettings ssoSettings,
            IRestClientFactory restClientFactory,
            IRestRequestFactory restRequestFactory)
        {
            _connection = connection;
            _ssoSettings = ssoSettings;
            _restClientFactory = restClientFactory;
            _restRequestFactory = restRequestFactory;
        }

        public async Task SetPrincipalAsync(string authorizationCode, CancellationToken cancellationToken)
        {
            var request = CreateTokenRequest("authorization_code");
            request.AddParameter("code", authorizationCode);
            // The token endpoint checks that it is the address the code was sent to.
            request.AddParameter("redirect_uri", _ssoSettings.RedirectUri);

            var response = await _restClientFactory.Create(_connection.Url).ExecuteAsync(request, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            _connection.Token = ReadPrincipal(response);
        }

        /// <summary>
        /// Does nothing for a connection without OAuth or without a principal yet. A refreshed
        /// principal is stored again when the connection remembers its sign-in, as the refresh token
        /// stored before may no longer be valid.
        /// </summary>
        public void RefreshPrincipalIfNeeded()
        {
            if (!_connection.UseOAuth)
            {
                return;
            }

            // One refresh at a time: a second caller finds the principal refreshed by the first.
            lock (_refreshLock)
            {
                var principal = _connection.Token;

                if (principal == null || DateTime.UtcNow < principal.ExpiresAt - ExpirationMargin)
                {
                    return;
                }

                var request = CreateTokenRequest("refresh_token");
                request.AddParameter("refresh_token", principal.RefreshToken);

                var response = _restClientFactory.Create(_connection.Url).Execute(request);

                _connection.Token = ReadPrincipal(response);

                if (_connection.RememberMe)
                {
                    _connection.SaveCredentialsToRegistry();
                }
            }
        }

        private IRestRequest CreateTokenRequest(string grantType)
        {
            // Parameters of a POST request go in its body, form-encoded, as the token endpoint
            // expects.
            var request = _restRequestFactory.Create(TokenResourcePath, Method.POST);
            request.AddParameter("grant_type", grantType);
            request.AddParameter("client_id", $"{_ssoSettings.ClientId}@{_connection.Tenant}");
            request.AddParameter("client_secret", _ssoSettings.ClientSecret);
            return request;
        }

        /// <summary>
        /// Any answer but 200 OK is thrown with its body (or, when none came, the transport error)
        /// as the message.
        /// </summary>
        private static AcumaticaPrincipal ReadPrincipal(IRestResponse response)
        {
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new TalbeviaWebException(string.IsNullOrEmpty(response.Content) ? response.ErrorMessage : response.Content);
            }

            return new AcumaticaPrincipal(JsonConvert.DeserializeObject<BearerToken>(response.Content));
        }
    }
}
