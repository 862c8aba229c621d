using System.Windows;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// Inserts a connection's chart of accounts at the active cell; the view model comes from the
    /// locator.
    /// </summary>
    public partial class InsertChartOfAccounts : Window, IStronglyTypedView<IInsertChartOfAccountsViewModel>
    {
        private readonly StronglyTypedViewManager<IInsertChartOfAccountsViewModel> _viewManager;

        public InsertChartOfAccounts()
        {
            InitializeComponent();
            _viewManager = new StronglyTypedViewManager<IInsertChartOfAccountsViewModel>(this);
        }

        public IInsertChartOfAccountsViewModel ViewModel
        {
            get => _viewManager.ViewModel;
            set => _viewManager.ViewModel = value;
        }
    }
}
