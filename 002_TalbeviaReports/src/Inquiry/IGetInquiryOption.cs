/*
 * Asynchronously returns the inquiry option set for a connection, a workbook name and an inquiry
 * name.
 */
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Inquiry
{
    public interface IGetInquiryOption
    {
        Task<IInquiryOptionSet> GetOrAddAsync(IAcumaticaConnection connection, string workbookName, string giName);
    }
}
