using System.Security;
using System.Windows;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// Edits one connection. The window hands itself to the connect commands as the holder of the
    /// password, which a PasswordBox does not bind. Once loaded, the view model's automatic sign-in
    /// starts (it does something only in login mode).
    /// </summary>
    public partial class ConnectionEditor : Window, IStronglyTypedView<IConnectionEditViewModel>, IHavePassword
    {
        private readonly StronglyTypedViewManager<IConnectionEditViewModel> _viewManager;

        public ConnectionEditor()
        {
            InitializeComponent();
            _viewManager = new StronglyTypedViewManager<IConnectionEditViewModel>(this);
        }

        public IConnectionEditViewModel ViewModel
        {
            get => _viewManager.ViewModel;
            set => _viewManager.ViewModel = value;
        }

        public SecureString Password => PasswordBox.SecurePassword;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Run after loading, since a successful sign-in closes the window at once.
            ViewModel?.AutoConnectCommand.Command.Execute(null);
        }
    }
}
