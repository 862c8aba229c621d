/*
 * Read-only Outlook Application object; here Application means the Outlook interop type, not the
 * Excel one.
 */
using Microsoft.Office.Interop.Outlook;

namespace Talbevia.Reports.ExcelInterop.OutlookInterop;

public interface IGetOutlookApplication
{
    Application Application { get; }
}
