using System.Windows;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// Picks the connection and fiscal year of a new budget write-back worksheet; the view model
    /// comes from the locator.
    /// </summary>
    public partial class NewBudgetWorksheet : Window, IStronglyTypedView<INewBudgetWorksheetViewModel>
    {
        private readonly StronglyTypedViewManager<INewBudgetWorksheetViewModel> _viewManager;

        public NewBudgetWorksheet()
        {
            InitializeComponent();
            _viewManager = new StronglyTypedViewManager<INewBudgetWorksheetViewModel>(this);
        }

        public INewBudgetWorksheetViewModel ViewModel
        {
            get => _viewManager.ViewModel;
            set => _viewManager.ViewModel = value;
        }
    }
}
