/*
 * Declares the locator for INewProjectForecastWorksheetViewModel. Having no access modifier, it is
 * internal, unlike the other locators here.
 */
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ViewModel.Locators
{
    class NewProjectForecastWorksheetViewModelLocator
        : ViewModelLocatorBase<INewProjectForecastWorksheetViewModel>
    {
        public NewProjectForecastWorksheetViewModelLocator()
        {
        }
    }
}
