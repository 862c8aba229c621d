/*
 * Declares the locator for IConnectionManagerViewModel. Its constructor gives it a
 * ConnectionManagerDesignViewModel, with ten sample connections, as DesigntimeViewModel.
 */
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Service;
using Talbevia.Reports.ViewModel.Design;

namespace Talbevia.Reports.ViewModel.Locators
{
    public class ConnectionManagerViewModelLocator
        : ViewModelLocatorBase<IConnectionManagerViewModel>
    {
        public ConnectionManagerViewModelLocator()
        {
            DesigntimeViewModel = new ConnectionManagerDesignViewModel();
        }
    }
}
