using System.Windows;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.View
{
    /// <summary>
    /// The active workbook's options and its inquiries' options; the view model comes from the
    /// locator.
    /// </summary>
    public partial class Options : Window, IStronglyTypedView<IOptionsViewModel>
    {
        private readonly StronglyTypedViewManager<IOptionsViewModel> _viewManager;

        public Options()
        {
            InitializeComponent();
            _viewManager = new StronglyTypedViewManager<IOptionsViewModel>(this);
        }

        public IOptionsViewModel ViewModel
        {
            get => _viewManager.ViewModel;
            set => _viewManager.ViewModel = value;
        }
    }
}
