/*
 * Exposes an Outlook interop Application instance through a read-only property.
 */
using Microsoft.Office.Interop.Outlook;

namespace Talbevia.Reports.OutlookInterop
{
    public interface IGetOutlookApplication
    {
        Application Application { get; }
    }
}
