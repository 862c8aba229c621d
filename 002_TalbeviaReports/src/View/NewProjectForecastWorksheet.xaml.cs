using System.Windows;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// Picks the connection of a new project forecast write-back worksheet; the view model comes
    /// from the locator. Internal, as its view model's interface is.
    /// </summary>
    internal partial class NewProjectForecastWorksheet : Window, IStronglyTypedView<INewProjectForecastWorksheetViewModel>
    {
        private readonly StronglyTypedViewManager<INewProjectForecastWorksheetViewModel> _viewManager;

        public NewProjectForecastWorksheet()
        {
            InitializeComponent();
            _viewManager = new StronglyTypedViewManager<INewProjectForecastWorksheetViewModel>(this);
        }

        public INewProjectForecastWorksheetViewModel ViewModel
        {
            get => _viewManager.ViewModel;
            set => _viewManager.ViewModel = value;
        }
    }
}
