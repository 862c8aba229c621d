/*
 * Connects a distribution run with an Excel add-in over an embedded WebSocket server. Before a
 * recalculation it sends the add-in an InteropResponse that carries the workbook's stored interop
 * request ID, a status and any Microsoft Graph token requirement. It then waits for the add-in's
 * continuation InteropRequest. The send and the wait share state through the per-workbook
 * PerWorkbookDistributionScope: the send step may set GraphTokenRequirement and MailSendingOption,
 * and EnsureCalculationFinishedAsync reads them back to demand and store the returned token, so
 * SignalToWaitForCalculationFinishedAsync has to run first for the same workbook. Telemetry traces
 * carry a hash of the workbook name as a property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.NX.Tools.Analytics;
using Talbevia.NX.Tools.Distribution;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.WorkbookCopying;

namespace Talbevia.NX.Interop
{
    public class InteropDistributionCalculationEventInterceptor : IDistributionReportCalculationEventInterceptor
    {
        private readonly ICurrentMomentService _currentMomentService;
        private readonly Talbevia.NX.Tools.Communication.IEmbeddedWebSocketServer _webSocketServer;
        private readonly IGraphTokenStore _graphTokenStore;
        private readonly Talbevia.NX.Tools.Interop.IDoesWorkbookContainAttachmentFormulas _doesWorkbookContainAttachmentFormulas;
        private readonly IScheduledDistributionSettings _settings;
        private readonly Talbevia.NX.Tools.IWorkbookScopedStorageManager _workbookScopedStorageManager;
        private readonly IPerWorkbookInteropBackend _perWorkbookInteropBackend;
        private readonly IGetNxCompatibleWorkbookNameHash _getNxWorkbookNameHash;

        public InteropDistributionCalculationEventInterceptor(
            ICurrentMomentService currentMomentService,
            Talbevia.NX.Tools.Communication.IEmbeddedWebSocketServer webSocketServer,
            IGraphTokenStore graphTokenStore,
            Talbevia.NX.Tools.Interop.IDoesWorkbookContainAttachmentFormulas doesWorkbookContainAttachmentFormulas,
            IScheduledDistributionSettings settings,
            Talbevia.NX.Tools.IWorkbookScopedStorageManager workbookScopedStorageManager,
            IPerWorkbookInteropBackend perWorkbookInteropBackend,
            IGetNxCompatibleWorkbookNameHash getNxWorkbookNameHash)
        {
            _currentMomentService = currentMomentService;
            _webSocketServer = webSocketServer;
            _graphTokenStore = graphTokenStore;
            _doesWorkbookContainAttachmentFormulas = doesWorkbookContainAttachmentFormulas;
            _settings = settings;
            _workbookScopedStorageManager = workbookScopedStorageManager;
            _perWorkbookInteropBackend = perWorkbookInteropBackend;
            _getNxWorkbookNameHash = getNxWorkbookNameHash;
        }

        /// <summary>
        /// Chooses PendingWithAttachments when attachment formulas must be recalculated and Pending
        /// otherwise. It passes the email options through so a Graph token requirement can be
        /// detected before the response goes out.
        /// </summary>
        public async Task SignalToWaitForCalculationFinishedAsync(string workbookName, bool shouldRecalculateAttachmentFormulas, string emailSendingOptions, string emailTo, CancellationToken cancellationToken)
        {
            var responseStatus = shouldRecalculateAttachmentFormulas
                ? InteropResponseStatus.PendingWithAttachments
                : InteropResponseStatus.Pending;

            await RequestActionInvolvingRecalculation(workbookName, responseStatus, cancellationToken, emailSendingOptions, emailTo);
        }

        public async Task EnsureCalculationFinishedAsync(string workbookName, CancellationToken cancellationToken)
        {
            Trace(workbookName, "Starting to wait for Continuation request");
            // Waits until the add-in sends its continuation request for this workbook or the token
            // is cancelled. Here the request is checked only for the Graph access token.
            var request = await _webSocketServer.ReceiveFromAddinAsync<InteropRequest>(workbookName, cancellationToken);

            var distributionScope = _perWorkbookInteropBackend.ResolveWorkbookScoped<PerWorkbookDistributionScope>(workbookName);
            var graphTokenRequirement = distributionScope.GraphTokenRequirement;
            // A requirement is present only if the earlier send found no unexpired stored token
            // for it. In that case the add-in must have supplied a token, otherwise the exception
            // names the mail sending option that needed it, and the token is stored under that
            // requirement.
            if (graphTokenRequirement != null)
            {
                if (string.IsNullOrEmpty(request.MicrosoftGraphAccessToken))
                {
                    throw new MicrosoftGraphAccessTokenRequiredException(distributionScope.MailSendingOption);
                }

                _graphTokenStore.Set(graphTokenRequirement.Value, request.MicrosoftGraphAccessToken);
            }

            Trace(workbookName, "Continuation request received - calculation is completed:", request.ToTelemetryDictionary());
        }

        /// <summary>
        /// Sends RefreshingWorkbook without email options, so no new token requirement is detected,
        /// although one already set on the scope is still included in the response. It then waits
        /// for the add-in to report that the refresh is complete.
        /// </summary>
        public async Task RefreshWorkbook(string workbookName, CancellationToken token)
        {
            await RequestActionInvolvingRecalculation(workbookName, InteropResponseStatus.RefreshingWorkbook, token);

            Trace(workbookName, "Waiting for workbook refresh Continuation request");
            var request = await _webSocketServer.ReceiveFromAddinAsync<InteropRequest>(workbookName, token);
            Trace(workbookName, "Continuation request received - workbook refresh is complete:", request.ToTelemetryDictionary());
        }

        /// <summary>
        /// Every mode other than KeepFormulas cleans up workbook-scoped storage for the copied
        /// path. Only formula-keeping copies pass the source workbook on to have its storage
        /// copied.
        /// </summary>
        public void HandleWorkbookCopy(Microsoft.Office.Interop.Excel.Workbook sourceWorkbook, string copiedWorkbookPath, CopyWorkbookFormulasMode formulasMode, string copiedWorkbookPassword)
        {
            if (formulasMode != CopyWorkbookFormulasMode.KeepFormulas)
            {
                _workbookScopedStorageManager.CleanUp(copiedWorkbookPath, copiedWorkbookPassword);
                return;
            }

            _workbookScopedStorageManager.CopyIfNeeded(sourceWorkbook, copiedWorkbookPath, copiedWorkbookPassword);
        }

        public Task<bool> DoesWorkbookContainAttachmentFormulasAsync(Microsoft.Office.Interop.Excel.Workbook workbook, IReadOnlyCollection<string> selectedTabs) => _doesWorkbookContainAttachmentFormulas.VerifyAsync(workbook, selectedTabs);

        /// <summary>
        /// When the workbook has no interop request ID, the method traces the fact and returns
        /// without sending anything to the add-in.
        /// </summary>
        private async Task RequestActionInvolvingRecalculation(string workbookName, InteropResponseStatus interopResponseStatus, CancellationToken cancellationToken, string emailSendingOptions = null, string emailTo = null)
        {
            var distributionScope = _perWorkbookInteropBackend.ResolveWorkbookScoped<PerWorkbookDistributionScope>(workbookName);
            var interopRequestId = distributionScope.InteropRequestId;
            if (interopRequestId == null)
            {
                Trace(workbookName, $"Interop request ID not found for workbook {workbookName}, cannot send the response.");
                return;
            }

            // Must run before the response is built, because it may set the GraphTokenRequirement
            // that the response then carries.
            DetectTokenRequirementIfNeeded(emailSendingOptions, emailTo, distributionScope);

            var response = new InteropResponse(interopRequestId, UtcNow(), interopResponseStatus, null, distributionScope.GraphTokenRequirement);
            await _webSocketServer.SendToAddinAsync(workbookName, response, cancellationToken);
            Trace(workbookName, $"{interopResponseStatus} response sent:", response.ToTelemetryDictionary());
        }

        /// <summary>
        /// Chooses and records a requirement only when both a sending option and a recipient are
        /// given. If the store already holds an unexpired token for that requirement, the scope is
        /// left unchanged and no token is requested.
        /// </summary>
        private void DetectTokenRequirementIfNeeded(string emailSendingOptions, string emailTo, PerWorkbookDistributionScope distributionScope)
        {
            if (string.IsNullOrEmpty(emailSendingOptions) || string.IsNullOrEmpty(emailTo))
            {
                return;
            }

            // A run counts as background only when it is scheduled and alerts are off. A null
            // settings object counts as interactive.
            var isRunningBackgroundDistribution = _settings?.IsDistributionScheduledForRun == true
                                                  && _settings.ShouldDisplayAlerts == false;

            // Example: sending immediately in a scheduled run with alerts off gives DelegatedSend,
            // while any other sending option in an interactive run gives DelegatedDraftOrSave.
            var requirement = emailSendingOptions == Resources.DistributionDeliverySendImmediately
                ? (isRunningBackgroundDistribution
                    ? MicrosoftGraphAccessTokenRequirement.DelegatedSend
                    : MicrosoftGraphAccessTokenRequirement.DelegatedSendOrSave)
                : (isRunningBackgroundDistribution
                    ? MicrosoftGraphAccessTokenRequirement.DelegatedDraft
                    : MicrosoftGraphAccessTokenRequirement.DelegatedDraftOrSave);

            if (GetValidTokenFromStoreIfExists(requirement) != null)
            {
                return;
            }

            distributionScope.GraphTokenRequirement = requirement;
            distributionScope.MailSendingOption = emailSendingOptions;
        }

        /// <summary>
        /// Parses the stored token as a JWT and treats it as missing once its ValidTo moment is
        /// earlier than the current UTC time.
        /// </summary>
        private string GetValidTokenFromStoreIfExists(MicrosoftGraphAccessTokenRequirement requirement)
        {
            var token = _graphTokenStore.GetByRequirement(requirement);
            if (token == null)
            {
                return null;
            }

            var jwt = new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(token);
            if (jwt.ValidTo < _currentMomentService.GetUtcNow())
            {
                return null;
            }

            return token;
        }

        private System.DateTime UtcNow() => _currentMomentService.GetUtcNow();

        private void Trace(string workbookName, string message) => Trace(workbookName, message, null);

        /// <summary>
        /// Puts a WorkbookNameHash entry ahead of the caller's properties. ToDictionary throws if
        /// the caller also passes that key. The trace goes to the telemetry instance resolved for
        /// this workbook, with a fixed prefix on the message.
        /// </summary>
        private void Trace(string workbookName, string message, IDictionary<string, string> properties)
        {
            var scopedProperties = new Dictionary<string, string>
            {
                { "WorkbookNameHash", _getNxWorkbookNameHash.Get(workbookName) }
            }.Concat(properties ?? new Dictionary<string, string>());

            var dictionary = scopedProperties.ToDictionary(x => x.Key, x => x.Value);
            _perWorkbookInteropBackend.ResolveWorkbookScoped<ITelemetry>(workbookName).Instance.TrackTrace("[interop-distribution-calculation-event-interceptor] " + message, dictionary);
        }
    }
}
