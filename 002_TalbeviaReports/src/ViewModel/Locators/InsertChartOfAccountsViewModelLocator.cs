/*
 * Declares the ViewModelLocatorBase locator for IInsertChartOfAccountsViewModel. It sets no
 * design-time instance and overrides nothing.
 */
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ViewModel.Locators
{
    public class InsertChartOfAccountsViewModelLocator
        : ViewModelLocatorBase<IInsertChartOfAccountsViewModel>
    {
        public InsertChartOfAccountsViewModelLocator()
        {
        }
    }
}
