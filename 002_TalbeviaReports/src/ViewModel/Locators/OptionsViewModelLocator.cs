/*
 * Declares the ViewModelLocatorBase locator for IOptionsViewModel. It sets no design-time instance
 * and overrides nothing.
 */
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ViewModel.Locators
{
    public class OptionsViewModelLocator
        : ViewModelLocatorBase<IOptionsViewModel>
    {
        public OptionsViewModelLocator()
        {
        }
    }
}
