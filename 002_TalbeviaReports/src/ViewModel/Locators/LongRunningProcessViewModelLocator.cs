/*
 * Declares the locator for ILongRunningProcessViewModel. It sets no design-time instance and
 * overrides ShouldResolveRuntimeViewModel to return false.
 */
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ViewModel.Locators
{
    public class LongRunningProcessViewModelLocator
        : ViewModelLocatorBase<ILongRunningProcessViewModel>
    {
        public LongRunningProcessViewModelLocator()
        {
        }

        protected override bool ShouldResolveRuntimeViewModel
            => false;
    }
}
