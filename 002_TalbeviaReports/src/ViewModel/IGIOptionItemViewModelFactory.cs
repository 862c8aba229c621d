/*
 * Creates an option item view model from a connection and that inquiry's option set.
 */
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.ViewModel
{
    public interface IGIOptionItemViewModelFactory
    {
        IGIOptionItemViewModel Create(IAcumaticaConnection connection, IInquiryOptionSet option);
    }
}
