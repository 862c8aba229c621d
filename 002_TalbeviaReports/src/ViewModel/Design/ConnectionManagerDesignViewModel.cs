/*
 * Implements IConnectionManagerViewModel with fixed, inert values. Its token never cancels, it is
 * never busy, it has no dialog result or status, and every command is null. Connections supplies a
 * sample list whose long name and URL test how wide text fits. Only Mode and Workbook hold
 * assigned values.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Data;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ViewModel.Design
{
    public class ConnectionManagerDesignViewModel
        : IConnectionManagerViewModel
    {
        public CancellationToken CancellationToken => CancellationToken.None;

        public bool? DialogResult => null;

        public bool IsBusy => false;

        public string ProgressStatus => null;

        public ConnectionManagerMode Mode { get; set; }
        public Workbook Workbook { get; set; }

        /// <summary>
        /// A new collection is built on every read, so changes made to it are lost on the next
        /// read. Enumerable.Repeat puts one ConnectionListViewModel instance into all ten slots, so
        /// a change to one entry shows in every row.
        /// </summary>
        public ObservableCollection<IConnectionListViewModel> Connections => new ObservableCollection<IConnectionListViewModel>(Enumerable.Repeat(new ConnectionListViewModel()
        {
            Connection = new AcumaticaConnection
            {
                Name = "OverflowingConnectionName",
                Url = "https://tests.reports.example/OverflowingOverflowingSOmeReallyLongUrlOverflowingOverflowingOverflowing"
            }
        }, 10));

        public ICommand HelpCommand => null;

        public ICommand CloseWindowCommand => null;

        public ICommand AddConnectionCommand => null;

        public ICommand EditConnectionCommand => null;

        public ICommand RemoveConnectionCommand => null;

        public ICommand RecreateInquiriesCommand => null;

        public IAsyncCommand AutoConnectCommand => null;

        public ICommand CancelConnectCommand => null;
    }
}
