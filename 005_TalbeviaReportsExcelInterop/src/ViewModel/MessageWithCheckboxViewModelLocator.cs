using Autofac;
using GalaSoft.MvvmLight.Command;
using Talbevia.Reports.ExcelInterop.Mvvm;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    /// <summary>
    /// Locator for the checkbox message dialog: it tells the base not to resolve a runtime view
    /// model and installs the design-time model with fixed text.
    /// </summary>
    public class MessageWithCheckboxViewModelLocator : ViewModelLocatorBase<IMessageWithCheckboxViewModel>
    {
        protected override bool ShouldResolveRuntimeViewModel => false;

        public MessageWithCheckboxViewModelLocator()
        {
            DesigntimeViewModel = new MessageWithCheckboxDesignViewModel();
        }
    }
}
