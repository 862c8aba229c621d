/*
 * One row in a connection list: the wrapped connection, its name and URL, busy and status state,
 * icon and brush strings, and a flag for whether inquiries can be recreated.
 */
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Service
{
    public interface IConnectionListViewModel
    {
        AcumaticaConnection Connection { get; set; }
        string ConnectionName { get; }
        string Url { get; }
        bool IsBusy { get; set; }
        string Status { get; set; }
        bool CanRecreateInquiries { get; }
        string Icon { get; }
        string Brush { get; }
        void UpdateViewModelFromConnection();
    }
}
