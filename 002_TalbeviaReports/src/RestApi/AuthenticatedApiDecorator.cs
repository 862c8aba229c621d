/*
 * Ties an API instance to an authenticated REST session. The constructor opens the session scope
 * first, then builds the Configuration from that scope's cookie container, so the API's calls
 * carry the session cookies. Dispose closes the scope.
 */
using System;
using Talbevia.Reports.Api.Client;

namespace Talbevia.Reports.RestApi
{
    public class AuthenticatedApiDecorator<TApi> : IAuthenticatedApiDecorator<TApi> where TApi : IApiAccessor
    {
        public TApi Api { get; }

        public AuthenticatedApiDecorator(Func<Configuration, TApi> apiFactory, Func<IAuthenticatedRestSessionScope> authenticatedRestSessionScopeFactory, IApiClientConfigurationFactory apiClientConfigurationFactory)
        {
            _authenticatedRestSessionScope = authenticatedRestSessionScopeFactory();
            var configuration = apiClientConfigurationFactory.Create(_authenticatedRestSessionScope.CookieContainer);
            Api = apiFactory(configuration);
        }

        private readonly IAuthenticatedRestSessionScope _authenticatedRestSessionScope;
        bool _isDisposed;

        public void Dispose()
        {
            // Repeated Dispose calls return here, so the session scope is disposed at most once;
            // Api itself is never disposed by this class.
            if (_isDisposed)
            {
                return;
            }
            _authenticatedRestSessionScope.Dispose();
            _isDisposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
