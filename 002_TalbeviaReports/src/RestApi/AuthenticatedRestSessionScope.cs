/*
 * Holds an authenticated REST session with the connection's server for the lifetime of a using
 * block and logs out on disposal. Construction refreshes the OAuth principal, then, for non-OAuth
 * connections, logs in with username, password and tenant and keeps the session cookies in the
 * client's CookieContainer. Dispose posts a logout through the same client, adding a bearer header
 * for OAuth.
 */
using RestSharp;
using System;
using System.Net;
using Talbevia.Reports.Connection;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.RestApi
{
    public class AuthenticatedRestSessionScope : IAuthenticatedRestSessionScope
    {
        private readonly AcumaticaConnection _connection;
        private readonly IRestClient _restClient;
        private readonly IRestRequestFactory _restRequestFactory;
        private bool _isDisposed;
        private bool _wasSessionOpened;

        public AuthenticatedRestSessionScope(
            AcumaticaConnection connection,
            IRestClientFactory restClientFactory,
            IRestRequestFactory restRequestFactory,
            IRefreshOAuthPrincipal refreshOAuthPrincipal)
        {
            _connection = connection;
            _restClient = restClientFactory.Create(_connection.Url);
            _restRequestFactory = restRequestFactory;

            // Both steps run before _wasSessionOpened is set, so a failed login throws from the
            // constructor and leaves no scope to log out.
            refreshOAuthPrincipal.RefreshPrincipalIfNeeded();
            LoginUsingBasicAuthIfNeeded();

            _wasSessionOpened = true;

        }

        private void LoginUsingBasicAuthIfNeeded()
        {
            if (_connection.UseOAuth)
            {
                return;
            }

            // A new container is attached before login so the cookies returned by login are kept
            // and sent on later requests through this client, including logout.
            _restClient.CookieContainer = new CookieContainer();

            var request = _restRequestFactory
                .Create("/entity/auth/login", Method.POST);

            request
                .AddJsonBody(new
                {
                    name = _connection.Username,
                    password = _connection.Password,
                    tenant = _connection.Tenant
                });

            var response = _restClient.Execute(request);

            // A successful login answers 204 No Content. Any other status throws, with the
            // response body as the message.
            if (response.StatusCode != HttpStatusCode.NoContent)
            {
                throw new TalbeviaWebException(response.Content);
            }
        }

        public CookieContainer CookieContainer => _restClient.CookieContainer;

        public void Dispose()
        {
            try
            {
                // Repeated calls, or a scope whose session never opened, send no logout.
                if (_isDisposed || !_wasSessionOpened)
                {
                    return;
                }

                var request = _restRequestFactory
                    .Create("/entity/auth/logout", Method.POST);

                if (_connection.UseOAuth)
                {
                    request.AddHeader("Authorization", $"Bearer {_connection.Token.AccessToken}");
                }

                var response = _restClient.Execute(request);

                if (response.StatusCode != HttpStatusCode.NoContent)
                {
                    throw new TalbeviaWebException("Logout failed.");
                }
            }
            finally
            {
                // Runs even when logout throws, so the scope is marked disposed and a later
                // Dispose will not post again.
                _isDisposed = true;
                GC.SuppressFinalize(this);
            }
        }
    }
}
