/*
 * Presents one workbook connection as bindable display state for a single list entry. Assigning
 * Connection copies the connection's name and URL. It also maps the connection's status to a
 * status text, an icon key, a color string and a flag for whether inquiries may be recreated.
 * Every property setter goes through MvvmLight's Set, so a bound view is notified as each value
 * changes.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;
using Talbevia.Reports.Service;
using Talbevia.Reports.Properties;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ViewModel
{
    class ConnectionListViewModel : ViewModelBase, IConnectionListViewModel
    {
        public ConnectionListViewModel()
        { }

        private AcumaticaConnection _connection;
        public AcumaticaConnection Connection
        {
            get { return _connection; }
            set
            {
                // Set returns true only when a different reference is assigned. Reassigning the
                // same connection after its Status changes therefore refreshes nothing, and
                // UpdateViewModelFromConnection must be called directly in that case.
                if (Set(ref _connection, value))
                {
                    UpdateViewModelFromConnection();
                }
            }
        }

        public void UpdateViewModelFromConnection()
        {
            ConnectionName = _connection.Name;
            Url = _connection.Url;

            // The flag is cleared first so that only the Connected branch turns it on. Every other
            // status, including values not listed in the switch, leaves it false.
            CanRecreateInquiries = false;

            switch (_connection.Status)
            {
                case ConnectionStatus.Connected:
                    Status = Resources.ConnectionStatusConnected;
                    Icon = "CloudOutline";
                    // Converting the brush to text gives its color as a string, such as
                    // "#FF008000" for green, which the view then binds through Brush.
                    Brush = Brushes.Green.ToString();
                    CanRecreateInquiries = true;
                    break;
                case ConnectionStatus.Disconnected:
                    Status = Resources.ConnectionStatusDisconnected;
                    Icon = "CloudOffOutline";
                    Brush = Brushes.Red.ToString();
                    break;
                case ConnectionStatus.Offline:
                    Status = Resources.ConnectionStatusOffline;
                    Icon = "CloudOutline";
                    Brush = Brushes.Gray.ToString();
                    break;
                // Any status value not listed above lands here and is displayed like Disconnected,
                // except for the status text.
                default:
                    Status = Resources.ConnectionStatusUnknown;
                    Brush = Brushes.Red.ToString();
                    Icon = "CloudOffOutline";
                    break;
            }
        }

        private string _connectionName;
        public string ConnectionName { get { return _connectionName; } private set { Set(ref _connectionName, value); } }

        private string _url;
        public string Url { get { return _url; } private set { Set(ref _url, value); } }

        private bool _isBusy;
        public bool IsBusy { get { return _isBusy; } set { Set(ref _isBusy, value); } }

        private string _status;
        public string Status { get { return _status; } set { Set(ref _status, value); } }

        private string _icon;
        public string Icon { get { return _icon; } private set { Set(ref _icon, value); } }

        private string _brush;
        public string Brush { get { return _brush; } private set { Set(ref _brush, value); } }

        private bool _canRecreateInquiries;
        public bool CanRecreateInquiries { get { return _canRecreateInquiries; } private set { Set(ref _canRecreateInquiries, value); } }
    }
}
