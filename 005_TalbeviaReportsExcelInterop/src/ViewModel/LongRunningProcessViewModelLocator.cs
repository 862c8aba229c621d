using Autofac;
using Talbevia.Reports.ExcelInterop.Mvvm;

namespace Talbevia.Reports.ExcelInterop.ViewModel
{
    /// <summary>
    /// Long-running dialog locator: it resolves no runtime model and, unlike the others, sets no
    /// design-time model.
    /// </summary>
    public class LongRunningProcessViewModelLocator : ViewModelLocatorBase<ILongRunningProcessViewModel>
    {
        protected override bool ShouldResolveRuntimeViewModel => false;
    }
}
