/*
 * Declares the locator for IMessageWithCheckboxViewModel. It assigns a
 * MessageWithCheckboxDesignViewModel as DesigntimeViewModel and, like the long-running process
 * locator, overrides ShouldResolveRuntimeViewModel to return false.
 */
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Service;
using Talbevia.Reports.ViewModel.Design;

namespace Talbevia.Reports.ViewModel.Locators
{
    public class MessageWithCheckboxViewModelLocator
        : ViewModelLocatorBase<IMessageWithCheckboxViewModel>
    {
        public MessageWithCheckboxViewModelLocator()
        {
            DesigntimeViewModel = new MessageWithCheckboxDesignViewModel();
        }

        protected override bool ShouldResolveRuntimeViewModel
            => false;
    }
}
