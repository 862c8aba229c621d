using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.Connection.Sso;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ViewModel;
using Talbevia.Reports.Inquiry;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ViewModel
{
    /// <summary>
    /// Edits one connection. The fields are worked on in a copy, and the connection itself takes
    /// them over only when a connect, or work offline, succeeds; the dialog then closes with true.
    /// </summary>
    class ConnectionEditViewModel : BasicDialogViewModel, IConnectionEditViewModel
    {
        /// <summary>
        /// The characters TenantNameInvalidSpecialCharacters names.
        /// </summary>
        private static readonly char[] _invalidTenantNameCharacters = { '<', '>', ':', '"', '\'', '/', '\\', '|', '?', '*', ' ' };

        private readonly IConnectionScopeResolver _connectionScopeResolver;
        private readonly IGetAuthorizationCode _getAuthorizationCode;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
        private CancellationTokenSource _cancellationSource;
        private AcumaticaConnection _connection;
        private string _connectionName;
        private string _url;
        private string _tenant;
        private string _username;
        private bool _useSamePasswordForAllTenants;
        private bool _canUseOAuth;
        private bool _rememberMe;
        private bool _isConnecting;
        private bool _isValidatingUrl;
        private string _progressStatus;
        private ICommand _cancelConnectCommand;
        private IAsyncCommand _autoConnectCommand;
        private IAsyncCommand<IHavePassword> _connectAllCommand;
        private IAsyncCommand _connectSsoCommand;
        private IAsyncCommand<IHavePassword> _connectCommand;
        private IAsyncCommand<IHavePassword> _workOfflineCommand;

        public ConnectionEditViewModel(IConnectionScopeResolver connectionScopeResolver, IGetAuthorizationCode getAuthorizationCode,
            IMessageBoxService messageBoxService, IMessageBoxErrorHandler messageBoxErrorHandler)
        {
            _connectionScopeResolver = connectionScopeResolver;
            _getAuthorizationCode = getAuthorizationCode;
            _messageBoxService = messageBoxService;
            _messageBoxErrorHandler = messageBoxErrorHandler;
        }

        public override string HelpUrl => "https://support.vendor.example/hc/articles/360015842151";

        public ICommand CancelConnectCommand => _cancelConnectCommand ?? (_cancelConnectCommand = new RelayCommand(CancelConnect));
        public IAsyncCommand AutoConnectCommand => _autoConnectCommand ?? (_autoConnectCommand = new AwaitableRelayCommand(_messageBoxErrorHandler, AutoConnectAsync, () => !IsConnecting));
        public IAsyncCommand<IHavePassword> ConnectAllCommand => _connectAllCommand ?? (_connectAllCommand = new AwaitableRelayCommand<IHavePassword>(_messageBoxErrorHandler, ConnectAllAsync, _ => !IsConnecting));
        public IAsyncCommand ConnectSSOCommand => _connectSsoCommand ?? (_connectSsoCommand = new AwaitableRelayCommand(_messageBoxErrorHandler, ConnectSsoAsync, () => !IsConnecting && CanUseOAuth));
        public IAsyncCommand<IHavePassword> ConnectCommand => _connectCommand ?? (_connectCommand = new AwaitableRelayCommand<IHavePassword>(_messageBoxErrorHandler, ConnectAsync, _ => !IsConnecting));
        public IAsyncCommand<IHavePassword> WorkOfflineCommand => _workOfflineCommand ?? (_workOfflineCommand = new AwaitableRelayCommand<IHavePassword>(_messageBoxErrorHandler, WorkOfflineAsync, _ => !IsConnecting));

        public bool IsConnecting
        {
            get => _isConnecting;
            private set => Set(ref _isConnecting, value);
        }

        public bool IsValidatingUrl
        {
            get => _isValidatingUrl;
            private set => Set(ref _isValidatingUrl, value);
        }

        public string ProgressStatus
        {
            get => _progressStatus;
            private set => Set(ref _progressStatus, value);
        }

        public IEnumerable<string> AllConnectionNames { get; set; } = Enumerable.Empty<string>();

        public ConnectionEditMode Mode { get; set; }

        /// <summary>
        /// Setting the connection fills the fields from it.
        /// </summary>
        public AcumaticaConnection Connection
        {
            get => _connection;
            set
            {
                _connection = value;
                ConnectionName = value.Name;
                Tenant = value.Tenant;
                Username = value.Username;
                RememberMe = value.RememberMe;
                CanUseOAuth = value.UseOAuth;
                Url = value.Url;
            }
        }

        public string ConnectionName
        {
            get => _connectionName;
            set => Set(ref _connectionName, value);
        }

        /// <summary>
        /// A new URL is checked in the background, and whether its server offers single sign-on
        /// is found out; a silent login checks nothing.
        /// </summary>
        public string Url
        {
            get => _url;
            set
            {
                if (Set(ref _url, value) && Mode != ConnectionEditMode.LoginSilent)
                {
                    _ = UpdateCanUseOAuthAsync(value);
                }
            }
        }

        public string Tenant
        {
            get => _tenant;
            set => Set(ref _tenant, value);
        }

        public string Username
        {
            get => _username;
            set => Set(ref _username, value);
        }

        public bool UseSamePasswordForAllTenants
        {
            get => _useSamePasswordForAllTenants;
            set => Set(ref _useSamePasswordForAllTenants, value);
        }

        public bool CanUseOAuth
        {
            get => _canUseOAuth;
            set => Set(ref _canUseOAuth, value);
        }

        public bool RememberMe
        {
            get => _rememberMe;
            set => Set(ref _rememberMe, value);
        }

        /// <summary>
        /// Signs in with the connection's credentials by reading the server's list of inquiries.
        /// The status of the connection tells the result: connected, or disconnected with the
        /// reason shown (not in a silent login).
        /// </summary>
        public Task<bool> ValidateConnectionAsync(AcumaticaConnection newConnection)
        {
            return ValidateConnectionAsync(newConnection, shouldShowFailure: Mode != ConnectionEditMode.LoginSilent);
        }

        private async Task<bool> ValidateConnectionAsync(AcumaticaConnection newConnection, bool shouldShowFailure)
        {
            try
            {
                ProgressStatus = Resources.CheckingCredentials;
                await using (var inquiryManager = _connectionScopeResolver.ResolveWithoutCaching<IManageInquiry>(newConnection))
                {
                    await inquiryManager.Value.GetODataInquiryListAsync();
                }

                newConnection.Status = ConnectionStatus.Connected;
                return true;
            }
            catch (Exception exception)
            {
                newConnection.Status = ConnectionStatus.Disconnected;
                if (shouldShowFailure)
                {
                    _messageBoxErrorHandler.HandleIfNeeded(new TalbeviaException(Resources.ConnectionFailed, exception) { Title = Resources.ConnectionEditor }, Owner);
                }

                return false;
            }
            finally
            {
                ProgressStatus = "";
            }
        }

        private async Task ConnectAsync(IHavePassword passwordHolder)
        {
            var password = ToPlainText(passwordHolder);
            if (!await AreFieldsValidAsync(isPasswordRequired: true, password))
            {
                return;
            }

            var editedConnection = CreateEditedConnection(useOAuth: false);
            editedConnection.Password = password;
            await ConnectAsync(editedConnection, () => ValidateConnectionAsync(editedConnection));
        }

        /// <summary>
        /// Connects like Connect; the caller then gives the same credentials to all its
        /// connections.
        /// </summary>
        private Task ConnectAllAsync(IHavePassword passwordHolder)
        {
            UseSamePasswordForAllTenants = true;
            return ConnectAsync(passwordHolder);
        }

        /// <summary>
        /// The user signs in in the browser; the authorization code received is exchanged for the
        /// connection's token before the connection is checked.
        /// </summary>
        private async Task ConnectSsoAsync()
        {
            if (!await AreFieldsValidAsync(isPasswordRequired: false, password: null))
            {
                return;
            }

            var editedConnection = CreateEditedConnection(useOAuth: true);
            await ConnectAsync(editedConnection, async () =>
            {
                ProgressStatus = Resources.Login;
                await using (var principalManager = _connectionScopeResolver.ResolveWithoutCaching<IAuthorizationCodeFlowPrincipalManager>(editedConnection))
                {
                    var authorizationCode = await _getAuthorizationCode.GetCodeAsync(editedConnection, _cancellationSource.Token);
                    await principalManager.Value.SetPrincipalAsync(authorizationCode, _cancellationSource.Token);
                }

                return await ValidateConnectionAsync(editedConnection);
            });
        }

        /// <summary>
        /// Without a server, the typed password is compared with the one remembered from the last
        /// successful connect; a match makes the connection offline, working from its cached data.
        /// </summary>
        private async Task WorkOfflineAsync(IHavePassword passwordHolder)
        {
            var password = ToPlainText(passwordHolder);
            if (!await AreFieldsValidAsync(isPasswordRequired: true, password, isUrlCheckedOnServer: false))
            {
                return;
            }

            var editedConnection = CreateEditedConnection(useOAuth: false);
            editedConnection.Password = password;
            if (!editedConnection.IsOfflinePasswordHashAvailableForLogin() || !editedConnection.IsPasswordHashEqualToOfflinePasswordHash())
            {
                _messageBoxService.ShowOrScheduleWarning(Resources.ConnectionEditor, Resources.ConnectionFailed, Owner);
                return;
            }

            editedConnection.Status = ConnectionStatus.Offline;
            ApplyConnection(editedConnection);
        }

        /// <summary>
        /// When the dialog opens to log in and the connection holds what it needs to sign in, the
        /// sign-in is tried at once, without any message; the dialog stays open if it fails.
        /// </summary>
        private async Task AutoConnectAsync()
        {
            if (Mode != ConnectionEditMode.Login || !_connection.CanConnect)
            {
                return;
            }

            var editedConnection = CreateEditedConnection(_connection.UseOAuth);
            editedConnection.Password = _connection.Password;
            editedConnection.Token = _connection.Token;

            await ConnectAsync(editedConnection, () => ValidateConnectionAsync(editedConnection, shouldShowFailure: false));
        }

        private void CancelConnect()
        {
            _cancellationSource?.Cancel();
        }

        /// <summary>
        /// Runs one connect attempt at a time; cancelling stops the wait for it, and the dialog
        /// stays open. A failure of the attempt itself is shown.
        /// </summary>
        private async Task ConnectAsync(AcumaticaConnection editedConnection, Func<Task<bool>> connect)
        {
            _cancellationSource = new CancellationTokenSource();
            IsConnecting = true;
            ProgressStatus = Resources.Connecting;
            try
            {
                if (await connect().WaitOrCancel(_cancellationSource.Token))
                {
                    ApplyConnection(editedConnection);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                _messageBoxErrorHandler.HandleIfNeeded(new TalbeviaException(Resources.ConnectionFailed, exception) { Title = Resources.ConnectionEditor }, Owner);
            }
            finally
            {
                IsConnecting = false;
                ProgressStatus = "";
                _cancellationSource.Dispose();
                _cancellationSource = null;
            }
        }

        /// <summary>
        /// The connection takes over the edited fields and its new status; its credentials are
        /// stored (the password only when it is to be remembered) and the dialog closes.
        /// </summary>
        private void ApplyConnection(AcumaticaConnection editedConnection)
        {
            editedConnection.CopyTo(_connection);
            _connection.SaveCredentialsToRegistry();
            DialogResult = true;
        }

        private AcumaticaConnection CreateEditedConnection(bool useOAuth)
        {
            return new AcumaticaConnection
            {
                ID = _connection.ID,
                Name = ConnectionName?.Trim(),
                Url = Url?.Trim(),
                MultiTenantSite = _connection.MultiTenantSite,
                Tenant = Tenant?.Trim(),
                Username = Username?.Trim(),
                UseOAuth = useOAuth,
                RememberMe = RememberMe,
                Status = _connection.Status,
            };
        }

        /// <summary>
        /// The first missing or wrong field is named to the user. A username is needed only for a
        /// password sign-in. The URL must answer as the server's, unless isUrlCheckedOnServer is
        /// false.
        /// </summary>
        private async Task<bool> AreFieldsValidAsync(bool isPasswordRequired, string password, bool isUrlCheckedOnServer = true)
        {
            var name = ConnectionName?.Trim();
            string message = null;
            if (string.IsNullOrEmpty(name))
            {
                message = Resources.PleaseEnterNameForConnection;
            }
            else if (!string.Equals(name, _connection.Name, StringComparison.OrdinalIgnoreCase)
                     && AllConnectionNames.Any(existingName => string.Equals(existingName, name, StringComparison.OrdinalIgnoreCase)))
            {
                message = Resources.DuplicateConnection.Format(name);
            }
            else if (string.IsNullOrWhiteSpace(Url))
            {
                message = Resources.PleaseEnterUrl;
            }
            else if (!Uri.IsWellFormedUriString(Url.Trim(), UriKind.Absolute))
            {
                message = Resources.PleaseEnterValidUrl;
            }
            else if (Tenant != null && Tenant.Trim().IndexOfAny(_invalidTenantNameCharacters) >= 0)
            {
                message = Resources.TenantNameInvalidSpecialCharacters;
            }
            else if (isPasswordRequired && string.IsNullOrWhiteSpace(Username))
            {
                message = Resources.PleaseEnterUsername;
            }
            else if (isPasswordRequired && string.IsNullOrEmpty(password))
            {
                message = Resources.PleaseEnterPassword;
            }
            else if (isUrlCheckedOnServer && !await IsValidUrlAsync(Url.Trim()))
            {
                message = Resources.PleaseEnterValidUrl;
            }

            if (message != null)
            {
                _messageBoxService.ShowOrScheduleWarning(Resources.ConnectionEditor, message, Owner);
                return false;
            }

            return true;
        }

        private async Task<bool> IsValidUrlAsync(string url)
        {
            IsValidatingUrl = true;
            try
            {
                return await AcumaticaApiUtil.IsValidAcumaticaUrlAsync(url);
            }
            finally
            {
                IsValidatingUrl = false;
            }
        }

        /// <summary>
        /// Single sign-on is offered only for a URL that answers as the server's and whose server
        /// supports it; any failure on the way counts as no.
        /// </summary>
        private async Task UpdateCanUseOAuthAsync(string url)
        {
            var canUseOAuth = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(url) && Uri.IsWellFormedUriString(url.Trim(), UriKind.Absolute) && await IsValidUrlAsync(url.Trim()))
                {
                    var probeConnection = new AcumaticaConnection { Url = url.Trim(), Tenant = Tenant?.Trim(), UseOAuth = true };
                    await using (var canUseSso = _connectionScopeResolver.ResolveWithoutCaching<ICanUseSso>(probeConnection))
                    {
                        canUseOAuth = await canUseSso.Value.CanUseSsoAsync();
                    }
                }
            }
            catch (Exception)
            {
                canUseOAuth = false;
            }

            // A later URL has its own check, whose answer counts instead.
            if (url == _url)
            {
                CanUseOAuth = canUseOAuth;
            }
        }

        private static string ToPlainText(IHavePassword passwordHolder)
        {
            return passwordHolder?.Password == null ? null : new NetworkCredential(string.Empty, passwordHolder.Password).Password;
        }
    }
}
