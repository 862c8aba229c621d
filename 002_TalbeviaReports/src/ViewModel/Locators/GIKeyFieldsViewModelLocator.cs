/*
 * Declares the locator for IGIKeyFieldsViewModel. Its constructor assigns a
 * DummyGIKeyFieldsViewModel, with fixed key-field lists, as DesigntimeViewModel.
 */
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Service;
using Talbevia.Reports.ViewModel.Design;

namespace Talbevia.Reports.ViewModel.Locators
{
    public class GIKeyFieldsViewModelLocator
        : ViewModelLocatorBase<IGIKeyFieldsViewModel>
    {
        public GIKeyFieldsViewModelLocator()
        {
            DesigntimeViewModel = new DummyGIKeyFieldsViewModel();
        }
    }
}
