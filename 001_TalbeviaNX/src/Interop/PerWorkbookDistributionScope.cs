/*
 * Mutable per-request state kept per workbook. Reset clears all three values, and the request
 * handler calls it at the start of every request.
 */
using Talbevia.NX.Tools.Distribution;

namespace Talbevia.NX.Interop
{
    public class PerWorkbookDistributionScope
    {
        public string? InteropRequestId { get; set; }
        public MicrosoftGraphAccessTokenRequirement? GraphTokenRequirement { get; set; }
        public string? MailSendingOption { get; set; }

        public void Reset()
        {
            InteropRequestId = null;
            GraphTokenRequirement = null;
            MailSendingOption = null;
        }
    }
}
