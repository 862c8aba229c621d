/*
 * Backs the connection edit dialog with connection fields, an edit mode and progress flags. It
 * also offers commands to connect, connect all, connect by SSO, auto-connect, cancel and work
 * offline. The password-taking commands receive an IHavePassword argument, so the password arrives
 * as a SecureString rather than as a bound string property.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.Service
{
    public interface IConnectionEditViewModel : IBasicDialogViewModel
    {
        ICommand CancelConnectCommand { get; }
        IAsyncCommand AutoConnectCommand { get; }
        IAsyncCommand<IHavePassword> ConnectAllCommand { get;}
        IAsyncCommand ConnectSSOCommand { get;}
        IAsyncCommand<IHavePassword> ConnectCommand { get;}
        IAsyncCommand<IHavePassword> WorkOfflineCommand { get;}
        bool IsConnecting { get; }
        bool IsValidatingUrl { get; }
        string ProgressStatus { get; }
        /// <summary>
        /// Names of every known connection, settable by the caller.
        /// </summary>
        IEnumerable<string> AllConnectionNames { get; set; }
        AcumaticaConnection Connection { get; set; }
        ConnectionEditMode Mode { get; set; }
        string ConnectionName { get; set; }
        string Url { get; set; }
        string Tenant { get; set; }
        string Username { get; set; }
        bool UseSamePasswordForAllTenants { get; set; }
        bool CanUseOAuth { get; set; }
        bool RememberMe { get; set; }
        /// <summary>
        /// Asynchronously checks a candidate connection and returns whether it passed.
        /// </summary>
        Task<bool> ValidateConnectionAsync(AcumaticaConnection newConnection);
    }
}
