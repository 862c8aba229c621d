using System.Windows;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// Picks an inquiry's key fields and their order; the view model comes from the locator.
    /// </summary>
    public partial class GIKeyFieldsEditor : Window, IStronglyTypedView<IGIKeyFieldsViewModel>
    {
        private readonly StronglyTypedViewManager<IGIKeyFieldsViewModel> _viewManager;

        public GIKeyFieldsEditor()
        {
            InitializeComponent();
            _viewManager = new StronglyTypedViewManager<IGIKeyFieldsViewModel>(this);
        }

        public IGIKeyFieldsViewModel ViewModel
        {
            get => _viewManager.ViewModel;
            set => _viewManager.ViewModel = value;
        }
    }
}
