using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.ViewModel
{
    /// <summary>
    /// Each call gives a new list item; assigning the connection fills its display fields.
    /// </summary>
    public class ConnectionListViewModelFactory : IConnectionListViewModelFactory
    {
        public IConnectionListViewModel Create(AcumaticaConnection acumaticaConnection)
        {
            return new ConnectionListViewModel
            {
                Connection = acumaticaConnection
            };
        }
    }
}
