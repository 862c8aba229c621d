using System;
using System.IO;
using Microsoft.Win32;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Connection.Sso
{
    /// <summary>
    /// Registers the redirect address's protocol for the current user, so the browser passes the
    /// address it is sent to after sign-in to OAuthHandler.exe, which stands beside the add-in.
    /// </summary>
    public class EnsureCustomProtocolRegistered : IEnsureCustomProtocolRegistered
    {
        private const string OAuthHandlerFileName = "OAuthHandler.exe";
        private const string CommandSubKeyPath = @"shell\open\command";

        private readonly ISsoSettings _ssoSettings;
        private readonly IGetXllPathService _getXllPathService;

        public EnsureCustomProtocolRegistered(ISsoSettings ssoSettings, IGetXllPathService getXllPathService)
        {
            _ssoSettings = ssoSettings;
            _getXllPathService = getXllPathService;
        }

        /// <summary>
        /// Writes nothing when the protocol already opens this add-in's handler.
        /// </summary>
        public void EnsureProtocolRegistered()
        {
            var protocol = new Uri(_ssoSettings.RedirectUri).Scheme;
            var protocolKeyPath = $@"Software\Classes\{protocol}";
            var handlerPath = Path.Combine(Path.GetDirectoryName(_getXllPathService.XllPath), OAuthHandlerFileName);
            var command = $"\"{handlerPath}\" \"%1\"";

            using (var commandKey = Registry.CurrentUser.OpenSubKey($@"{protocolKeyPath}\{CommandSubKeyPath}", false))
            {
                if (command.Equals(commandKey?.GetValue(null) as string, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            using (var protocolKey = Registry.CurrentUser.CreateSubKey(protocolKeyPath))
            using (var commandKey = protocolKey.CreateSubKey(CommandSubKeyPath))
            {
                protocolKey.SetValue(null, $"URL:{protocol}");
                protocolKey.SetValue("URL Protocol", string.Empty);
                commandKey.SetValue(null, command);
            }
        }
    }
}
