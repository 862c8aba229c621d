/*
 * Keeps the current ERP data request id in an AsyncLocal, so each asynchronous flow sees the id
 * that was set earlier in that flow, or null.
 */
using System.Threading;

namespace Talbevia.Reports.ExcelInterop.Analytics
{
    public class ErpDataRequestAsyncLocalContext: IErpDataRequestAsyncLocalContext
    {
        readonly AsyncLocal<string> _requestId = new AsyncLocal<string>();
        public string RequestId {
            get {
                return _requestId.Value;
            }
            set {
                _requestId.Value = value;
            }
        }
    }
}
