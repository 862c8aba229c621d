using System.Windows;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// One inquiry's refresh options; the view model comes from the locator.
    /// </summary>
    public partial class GIOptionsEditor : Window, IStronglyTypedView<IGIOptionEditorViewModel>
    {
        private readonly StronglyTypedViewManager<IGIOptionEditorViewModel> _viewManager;

        public GIOptionsEditor()
        {
            InitializeComponent();
            _viewManager = new StronglyTypedViewManager<IGIOptionEditorViewModel>(this);
        }

        public IGIOptionEditorViewModel ViewModel
        {
            get => _viewManager.ViewModel;
            set => _viewManager.ViewModel = value;
        }
    }
}
