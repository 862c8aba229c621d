/*
 * Backs the connection manager window for one workbook, holding a list of connection rows. It
 * offers commands to add, edit and remove connections, recreate inquiries, auto-connect or cancel,
 * and it exposes busy, progress and dialog-result state.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;

namespace Talbevia.Reports.Service
{
    public interface IConnectionManagerViewModel
    {
        ConnectionManagerMode Mode { get; set; }
        Workbook Workbook { get; set; }
        ObservableCollection<IConnectionListViewModel> Connections { get; }
        ICommand HelpCommand { get; }
        ICommand CloseWindowCommand { get; }
        ICommand AddConnectionCommand { get; }
        ICommand EditConnectionCommand { get; }
        ICommand RemoveConnectionCommand { get; }
        ICommand RecreateInquiriesCommand { get; }
        IAsyncCommand AutoConnectCommand { get; }
        ICommand CancelConnectCommand { get; }
        /// <summary>
        /// Cancellation token exposed alongside the cancel-connect command.
        /// </summary>
        CancellationToken CancellationToken { get; }
        bool? DialogResult { get; }
        bool IsBusy { get; }
        string ProgressStatus { get; }
    }
}
