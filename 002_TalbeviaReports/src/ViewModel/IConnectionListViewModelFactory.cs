/*
 * Creates a connection list row view model that wraps one connection.
 */
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ViewModel
{
    public interface IConnectionListViewModelFactory
    {
        IConnectionListViewModel Create(AcumaticaConnection acumaticaConnection);
    }
}
