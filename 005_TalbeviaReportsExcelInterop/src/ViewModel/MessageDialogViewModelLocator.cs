/*
 * Locator for the message dialog: it skips runtime resolution and supplies the design-time model
 * created in its constructor.
 */
using Talbevia.Reports.ExcelInterop.Mvvm;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    public class MessageDialogViewModelLocator : ViewModelLocatorBase<IMessageDialogViewModel>
    {
        protected override bool ShouldResolveRuntimeViewModel => false;

        public MessageDialogViewModelLocator()
        {
            DesigntimeViewModel = new MessageDialogDesignViewModel();
        }
    }
}
