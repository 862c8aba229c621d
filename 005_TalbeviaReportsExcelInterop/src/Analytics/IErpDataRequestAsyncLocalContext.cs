/*
 * Exposes a single string RequestId that callers can both read and assign.
 */
namespace Talbevia.Reports.ExcelInterop.Analytics
{
    public interface IErpDataRequestAsyncLocalContext
    {
        string RequestId { get; set; }
    }
}
