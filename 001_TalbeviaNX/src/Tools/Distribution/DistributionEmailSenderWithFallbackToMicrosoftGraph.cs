/*
 * Sends a distribution report email through Outlook first and, if that attempt throws, through
 * Microsoft Graph instead. A new Outlook-based sender is built on every call from the injected
 * Outlook application provider. When any exception escapes it, the exception is passed to error
 * telemetry, an access token is read from the token store, and a new Graph-based processor gets
 * the same template, report path, display name and sending option. Failures in the Graph path are
 * not caught here, so they reach the caller.
 */
namespace Talbevia.NX.Tools.Distribution
{
    using System;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Reports.Core.Analytics;
    using Reports.Distribution;
    using Reports.ExcelInterop.OutlookInterop;

    /// <summary>
    /// It tries using OutlookInterop for email sending first, if it fails, then use Microsoft Graph API.
    /// </summary>
    internal class DistributionEmailSenderWithFallbackToMicrosoftGraph : IDistributionEmailSender
    {
        /// <summary>
        /// Passed to each new Outlook-based sender so it can reach the Outlook application.
        /// </summary>
        private readonly IGetOutlookApplication _getOutlookApplication;
        /// <summary>
        /// Read only on the fallback path, once per failed Outlook attempt.
        /// </summary>
        private readonly IGraphTokenStore _graphTokenStore;
        private readonly IErrorTelemetry _errorTelemetry;

        public DistributionEmailSenderWithFallbackToMicrosoftGraph(IGetOutlookApplication getOutlookApplication, IGraphTokenStore graphTokenStore, IErrorTelemetry errorTelemetry)
        {
            _getOutlookApplication = getOutlookApplication;
            _graphTokenStore = graphTokenStore;
            _errorTelemetry = errorTelemetry;
        }

        public async Task ProcessAsync(DistributionTemplateDetail templateDetail, string reportPath,
            string reportDisplayName, string mailSendingOption)
        {
            try
            {
                var defaultSender = new DistributionDefaultEmailSender(_getOutlookApplication);
                // Any exception thrown here, of any type, moves the send to the Graph path below.
                await defaultSender.ProcessAsync(templateDetail, reportPath, reportDisplayName, mailSendingOption);
            }
            catch (Exception ex)
            {
                // fallback to Microsoft Graph API
                _errorTelemetry.TrackErrorIfNeeded(ex);
                // The token is fetched only after Outlook has failed, so a working Outlook send
                // never touches the token store.
                var accessToken = _graphTokenStore.Get();
                var microsoftGraphSender = new DistributionTemplateLineProcessorUsingMicrosoftGraph();
                await microsoftGraphSender.SendOrSaveEmailAsync(accessToken, templateDetail, reportPath, reportDisplayName,
                    mailSendingOption);
            }
        }
    }
}
