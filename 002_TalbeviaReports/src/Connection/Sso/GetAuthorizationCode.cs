using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Flurl;
using Microsoft.Win32;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.NamedPipe;
using Talbevia.Reports.Core.Persistence;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Connection.Sso
{
    /// <summary>
    /// Gets an authorization code through the browser: the connection's sign-in page is opened, and
    /// the server then sends the browser to the redirect address, whose protocol starts
    /// OAuthHandler.exe, which passes the address on over this session's named pipe.
    /// </summary>
    public class GetAuthorizationCode : IGetAuthorizationCode
    {
        /// <summary>
        /// OAuthHandler.exe reads Excel's window handle from this key, under the session's id, to
        /// bring Excel forward once the result is passed on.
        /// </summary>
        private const string AuthorizationRegistryKey = "Authorization";

        private readonly IEnsureCustomProtocolRegistered _ensureCustomProtocolRegistered;
        private readonly INamedPipe _namedPipe;
        private readonly IGetUniqueIdByUserSession _getUniqueIdByUserSession;
        private readonly RegistryKeyStorage.Factory _registryKeyStorageFactory;
        private readonly IConnectionScopeResolver _connectionScopeResolver;

        public GetAuthorizationCode(
            IEnsureCustomProtocolRegistered ensureCustomProtocolRegistered,
            INamedPipe namedPipe,
            IGetUniqueIdByUserSession getUniqueIdByUserSession,
            RegistryKeyStorage.Factory registryKeyStorageFactory,
            IConnectionScopeResolver connectionScopeResolver)
        {
            _ensureCustomProtocolRegistered = ensureCustomProtocolRegistered;
            _namedPipe = namedPipe;
            _getUniqueIdByUserSession = getUniqueIdByUserSession;
            _registryKeyStorageFactory = registryKeyStorageFactory;
            _connectionScopeResolver = connectionScopeResolver;
        }

        /// <summary>
        /// Called on Excel's main thread, which reads Excel's window handle.
        /// </summary>
        public async Task<string> GetCodeAsync(IAcumaticaConnection connection, CancellationToken cancellationToken)
        {
            _ensureCustomProtocolRegistered.EnsureProtocolRegistered();

            _registryKeyStorageFactory(AuthorizationRegistryKey)
                .SetValue(_getUniqueIdByUserSession.GetUniqueIdPerUserSession(), Common.ExcelApplication.Hwnd, RegistryValueKind.DWord);

            // The connection is the editor's copy until the sign-in succeeds: no scope is kept for it.
            string signInUri;
            await using (var retrievalUri = _connectionScopeResolver.ResolveWithoutCaching<IGetAuthorizationCodeRetrievalUri>(connection))
            {
                signInUri = retrievalUri.Value.Uri;
            }

            // The pipe listens before the browser opens, so the result can't come before it does.
            var receiving = _namedPipe.ReceiveAsync(cancellationToken);
            Process.Start(signInUri);

            return GetCodeFromRedirectUri(await receiving);
        }

        /// <summary>
        /// The redirect address carries the code, or an error and its description, in its query.
        /// </summary>
        private static string GetCodeFromRedirectUri(string redirectUri)
        {
            var queryParams = new Url(redirectUri ?? string.Empty).QueryParams;

            if (queryParams.FirstOrDefault("error") is object error)
            {
                throw new TalbeviaException((queryParams.FirstOrDefault("error_description") ?? error).ToString()) { Title = Resources.SSOTitle };
            }

            return queryParams.FirstOrDefault("code")?.ToString()
                   ?? throw new TalbeviaException("The sign-in returned no authorization code.") { Title = Resources.SSOTitle };
        }
    }
}
