using System.Windows;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// Lists the workbook's connections. The view model comes from the locator; once the window is
    /// loaded its automatic sign-in starts (it does something only in login mode).
    /// </summary>
    public partial class ConnectionManager : Window, IStronglyTypedView<IConnectionManagerViewModel>
    {
        private readonly StronglyTypedViewManager<IConnectionManagerViewModel> _viewManager;

        public ConnectionManager()
        {
            InitializeComponent();
            _viewManager = new StronglyTypedViewManager<IConnectionManagerViewModel>(this);
        }

        public IConnectionManagerViewModel ViewModel
        {
            get => _viewManager.ViewModel;
            set => _viewManager.ViewModel = value;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Run after loading, since a finished sign-in may close the window at once.
            ViewModel?.AutoConnectCommand.Command.Execute(null);
        }
    }
}
