/*
 * Runs a per-workbook loop that receives requests from the add-in over the embedded WebSocket
 * server, answers each with an in-progress response, executes it and then sends a success or
 * failure response. Start launches the loop, and Stop or the linked shutdown token ends it. Each
 * HandleRequest call first clears the shared PerWorkbookDistributionScope and then stores the new
 * request id there. When the scheduled-distribution settings say a run is due, the request's
 * command is ignored and the configured list is processed instead. Start, success and failure are
 * also reported through the run-status notifier, and every pass through HandleRequest ends by
 * closing the workbook and quitting Excel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.NX.Tools.Analytics;
using Talbevia.NX.Tools.Communication;
using Talbevia.Reports.Core;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.Distribution;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Shutdown;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Distribution;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talbevia.NX.Interop
{
    public class InteropRequestHandler : IInteropRequestHandler
    {
        private readonly IFindWorkbook _findWorkbook;
        private readonly IFindWorksheet _findWorksheet;
        private readonly ICurrentMomentService _currentMomentService;
        private readonly ISwitchToMacroContext _switchToMacroContext;
        private readonly IErrorTelemetry _errorTelemetry;
        private readonly ITelemetry _telemetry;
        private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
        private readonly IEmbeddedWebSocketServer _webSocketServer;
        private readonly PerWorkbookDistributionScope _distributionScope;
        private readonly IDistributionTemplateManager _distributionTemplateManager;
        private readonly IScheduledDistributionSettings _settings;
        private readonly IExcelScopeFactory<INoExcelAlertsScope> _noExcelAlertsScopeFactory;
        private readonly IInsertFolderPathIntoActiveCellService _insertFolderPathIntoActiveCellService;
        /// <summary>
        /// Linked to the shutdown manager's token, so either Stop, the quit step or an application
        /// shutdown cancels the token that the Start loop checks.
        /// </summary>
        private readonly CancellationTokenSource _terminationTokenSource;
        private readonly IAnalyticsTrackScheduledDistributionParametersService _trackScheduledDistributionParameters;
        private readonly IScheduledDistributionRunStatusNotifier _scheduledDistributionRunStatusNotifier;
        private readonly Func<IDistributionProgressForwarder> _distributionProgressForwarderFactory;
        private readonly IDummyDisposable _dummyDisposable;
        private readonly IGetNxCompatibleWorkbookNameHash _getNxWorkbookNameHash;
        /// <summary>
        /// Set in Start and cleared by Stop. It is read once per loop iteration, so clearing it
        /// alone ends the loop only after the current request finishes; the cancel in Stop can
        /// interrupt earlier.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Empty until Start runs. It is the socket key for every send and receive, it is hashed
        /// into every trace, and it is used to find the workbook again when quitting.
        /// </summary>
        private string _workbookName = string.Empty;

        public InteropRequestHandler(
            IFindWorkbook findWorkbook,
            IFindWorksheet findWorksheet,
            ICurrentMomentService currentMomentService,
            ISwitchToMacroContext switchToMacroContext,
            IErrorTelemetry errorTelemetry,
            ITelemetry telemetry,
            IMessageBoxErrorHandler messageBoxErrorHandler,
            IEmbeddedWebSocketServer webSocketServer,
            PerWorkbookDistributionScope distributionScope,
            IDistributionTemplateManager distributionTemplateManager,
            IScheduledDistributionSettings settings,
            IExcelScopeFactory<INoExcelAlertsScope> noExcelAlertsScopeFactory,
            IInsertFolderPathIntoActiveCellService insertFolderPathIntoActiveCellService,
            IShutdownCancellationManager shutdownCancellationManager,
            IAnalyticsTrackScheduledDistributionParametersService trackScheduledDistributionParameters,
            IScheduledDistributionRunStatusNotifier scheduledDistributionRunStatusNotifier,
            Func<IDistributionProgressForwarder> distributionProgressForwarderFactory,
            IDummyDisposable dummyDisposable,
            IGetNxCompatibleWorkbookNameHash getNxWorkbookNameHash)
        {
            _findWorkbook = findWorkbook;
            _findWorksheet = findWorksheet;
            _currentMomentService = currentMomentService;
            _switchToMacroContext = switchToMacroContext;
            _errorTelemetry = errorTelemetry;
            _telemetry = telemetry;
            _messageBoxErrorHandler = messageBoxErrorHandler;
            _webSocketServer = webSocketServer;
            _distributionScope = distributionScope;
            _distributionTemplateManager = distributionTemplateManager;
            _settings = settings;
            _noExcelAlertsScopeFactory = noExcelAlertsScopeFactory;
            _insertFolderPathIntoActiveCellService = insertFolderPathIntoActiveCellService;
            _trackScheduledDistributionParameters = trackScheduledDistributionParameters;
            _scheduledDistributionRunStatusNotifier = scheduledDistributionRunStatusNotifier;
            _distributionProgressForwarderFactory = distributionProgressForwarderFactory;
            _dummyDisposable = dummyDisposable;
            _getNxWorkbookNameHash = getNxWorkbookNameHash;
            _terminationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(shutdownCancellationManager.Token);
        }

        /// <summary>
        /// async void, so the caller gets no task back and the loop keeps running after Start
        /// returns. OperationCanceledException is the exception type handed to
        /// IgnoreException.RunAsync, and cancellation through Stop or shutdown ends the loop
        /// through that path.
        /// </summary>
        public async void Start(Excel.Workbook workbook)
        {
            await IgnoreException.RunAsync(async () =>
            {
                await _switchToMacroContext.YieldAsync();
                _workbookName = workbook.Name;
                var terminationToken = _terminationTokenSource.Token;
                _isRunning = true;

                // Each iteration serves one request. The cancellation check before each receive
                // ends the loop even when HandleRequest returned normally after the token was
                // cancelled.
                while (_isRunning)
                {
                    terminationToken.ThrowIfCancellationRequested();
                    await HandleRequest(workbook, terminationToken);
                }
            }, typeof(OperationCanceledException));
        }

        public void Stop()
        {
            _isRunning = false;
            _terminationTokenSource.TryCancel();
        }

        private async Task HandleRequest(Excel.Workbook workbook, CancellationToken token)
        {
            // Clears the request id, Graph token requirement and mail option left by the previous
            // request before anything else, so none of them carry over into this one.
            _distributionScope.Reset();
            // One telemetry operation per request, disposed when the method returns, which is
            // after the finally block has run.
            using var telemetryOperationScope = _telemetry.CreateOperationScope();
            // Stays null when the receive itself throws; TrySendFailureResponseAsync handles that
            // case with a placeholder id.
            InteropRequest? request = null;

            try
            {
                // If this throws SocketNotReadyException, it is caught silently, with no response
                // sent and no failure reported.
                request = await _webSocketServer.ReceiveFromAddinAsync<InteropRequest>(_workbookName, token, true);
                // Any status other than Initial is dropped without a response. The finally block
                // still runs, so on a scheduled run Excel is closed even then.
                if (request.Status != InteropRequestStatus.Initial)
                    return;

                _distributionScope.InteropRequestId = request.RequestId;

                UseTelemetryContext(request.TelemetryContext, telemetryOperationScope);

                Trace("Initial request received:", request.ToTelemetryDictionary());

                // Sent before the work starts, so the add-in knows the request was accepted while
                // the command is still running.
                var inProgressResponse = new InteropResponse(request!.RequestId, UtcNow(), InteropResponseStatus.InProgress);

                await _webSocketServer.SendToAddinAsync(_workbookName, inProgressResponse, token);

                Trace("In-progress response sent:", inProgressResponse.ToTelemetryDictionary());

                Trace("Executing the initial request");

                await EnsureResponseCanBeHandled();

                // Disposed when the try block is left. On success that happens after the success
                // notification; on failure it happens before the catch runs, so forwarding never
                // covers the failure report.
                using var distributionProgressForwarder = EnableDistributionProgressForwardingIfNeeded();

                await ReportScheduledDistributionStartIfNeeded(workbook);

                // Exceptions from here fall through to the general catch and become a failure
                // response; these include a missing list name, a missing worksheet or an unknown
                // command.
                await ExecuteActionOrScheduledDistributionAsync(workbook, request);

                // Sent only after the action completed, so the in-progress state seen by the
                // add-in lasts for the whole action.
                var successResponse = new InteropResponse(request.RequestId, UtcNow(), InteropResponseStatus.Success);
                
                await _webSocketServer.SendToAddinAsync(_workbookName, successResponse, token);

                Trace("Success response sent:", successResponse.ToTelemetryDictionary());

                await ReportScheduledDistributionSuccessIfNeeded();
            }
            catch (OperationCanceledException)
            {
                // Reached on Stop or shutdown. The failure send reuses the cancelled token, and
                // any error from it is swallowed.
                await TrySendFailureResponseAsync(request, "Operation was canceled.", token);
            }
            catch (SocketNotReadyException)
            {
            }
            catch (Exception ex)
            {
                // OperationCanceledException is filtered out of the default completely-omitted
                // types before they are passed to GetFullMessage, while the other lists are passed
                // unchanged.
                _errorTelemetry.TrackErrorIfNeeded(ex);

                var message = ex.GetFullMessage(
                    Environment.NewLine,
                    ExceptionExtensions.DefaultExceptionTypesCompletelyOmittedFromUserMessages.Where(x => x != typeof(OperationCanceledException)).ToArray(),
                    ExceptionExtensions.DefaultExceptionTypesOmittedFromUserMessagesButDisplayingInnerExceptions);

                // The failure response goes out before the scheduled failure notification and the
                // message box.
                await TrySendFailureResponseAsync(request, message, token);

                await ReportScheduledDistributionFailureIfNeeded(ex);
            }
            finally
            {
                // Runs on every exit from the try, including the early return for a non-Initial
                // status.
                await QuitExcelIfDistributedOnScheduleAsync();
            }
        }

        private async Task TrySendFailureResponseAsync(InteropRequest? request, string message, CancellationToken token)
        {
            // request is null when the receive threw, so the response carries a fixed placeholder
            // id instead of a request id.
            var failureResponse = new InteropResponse(request?.RequestId ?? "distribution-agent-failed-to-parse-request-id", UtcNow(), InteropResponseStatus.Failure, message);

            try
            {
                // Every exception from sending or tracing is swallowed, so a failed report never
                // replaces the original error or escapes the catch block that called this.
                await _webSocketServer.SendToAddinAsync(_workbookName, failureResponse, token);

                Trace("Failure response sent:", failureResponse.ToTelemetryDictionary());
            }
            catch (Exception)
            {
                // Ignoring
            }
        }

        private void UseTelemetryContext(InteropRequestTelemetryContext context, TelemetryOperationScope telemetryOperationScope)
        {
            // A request without a telemetry context leaves the user info and the operation id as
            // they were.
            if (context == null)
                return;

            _telemetry.UpdateUserInfo(context.UserId, context.AuthenticatedUserId, context.SessionId);

            telemetryOperationScope.UpdateOperationId(context.OperationId);
        }

        /// <summary>
        /// Called between the in-progress response and the action, so its delay adds 100 ms to
        /// every request.
        /// </summary>
        private async Task EnsureResponseCanBeHandled()
        {
            // Ensure that the modal is closed and the init script finished running.
            await Task.Delay(100);
            await _switchToMacroContext.YieldAsync();
        }

        private async Task ExecuteActionOrScheduledDistributionAsync(Excel.Workbook workbook, InteropRequest request)
        {
            // The scheduled setting takes priority over the request: on a scheduled run,
            // request.Command is never looked at.
            if (_settings.IsDistributionScheduledForRun)
                await ExecuteScheduledDistribution(workbook);
            else
                await ExecuteAction(request);
        }

        private async Task ExecuteScheduledDistribution(Excel.Workbook workbook)
        {
            // Parameters are tracked before the checks below, so they are recorded even when the
            // list name or the worksheet is missing.
            _trackScheduledDistributionParameters.Track(_settings);
            // A null name throws ImpossibleExecutionFlowException, and a name with no matching
            // worksheet throws DistributionListNotFoundException. Both end in the general catch of
            // HandleRequest.
            var listName = _settings.DistributionListName ?? throw new ImpossibleExecutionFlowException("The distribution list name is null");
            var worksheet = _findWorksheet.Find(workbook, listName) ?? throw new DistributionListNotFoundException(listName);
            await _distributionTemplateManager.ProcessAllOnWorksheetAsync(worksheet);
        }

        private async Task ExecuteAction(InteropRequest request)
        {
            // Each command maps to one distribution-template-manager call, except
            // InsertFolderPath, which runs synchronously. Any other value throws
            // NotImplementedException and reaches the add-in as a failure response.
            switch (request.Command)
            {
                case InteropRequestCommandType.DistributeAll:
                    await _distributionTemplateManager.DistributeAllOnCurrentWorksheetAsync();
                    break;
                case InteropRequestCommandType.DistributeSelectedRows:
                    await _distributionTemplateManager.DistributeSelectedRowsOnCurrentWorksheetAsync();
                    break;
                case InteropRequestCommandType.CreateNewList:
                    await _distributionTemplateManager.CreateNewDistributionWorksheetAsync();
                    break;
                case InteropRequestCommandType.Validate:
                    await _distributionTemplateManager.ValidateCurrentWorksheetAsync();
                    break;
                case InteropRequestCommandType.InsertFolderPath:
                    _insertFolderPathIntoActiveCellService.Insert();
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Every response timestamp comes from the moment service rather than from DateTime.UtcNow
        /// directly.
        /// </summary>
        private DateTime UtcNow() => _currentMomentService.GetUtcNow();

        #region Backend for Scheduled Distribution

        private async Task ReportScheduledDistributionStartIfNeeded(Excel.Workbook workbook)
        {
            if (!_settings.IsDistributionScheduledForRun)
                return;

            // The list name is read before yielding. The path comes from the application's active
            // workbook, not from the workbook passed in.
            var distributionListName = _settings.DistributionListName;
            await _switchToMacroContext.YieldAsync();

            var workbookPath = workbook.Application.ActiveWorkbook.FullName;

            await _scheduledDistributionRunStatusNotifier
                .NotifyAsync(new DistributionProgressNotification($"Running the scheduled distribution for the workbook at path '{workbookPath}', with the distribution list name '{distributionListName}'..."));
        }

        private IDisposable EnableDistributionProgressForwardingIfNeeded()
        {
            // Returns the shared dummy disposable when no run is scheduled, so HandleRequest can
            // dispose the result either way. A scheduled run gets a new forwarder from the factory
            // for each request.
            if (!_settings.IsDistributionScheduledForRun)
                return _dummyDisposable;

            return _distributionProgressForwarderFactory();
        }

        private async Task ReportScheduledDistributionSuccessIfNeeded()
        {
            if (!_settings.IsDistributionScheduledForRun)
                return;

            await _scheduledDistributionRunStatusNotifier
                .NotifyAsync(new DistributionSuccessNotification("Distribution has completed"));
        }

        private bool IsUnprotectionFailure(Exception ex)
        {
            // Walks the InnerException chain, so a FailedToUnprotectWorkbookException at any depth
            // counts. For example, an outer error whose inner exception is one returns true.
            for (var current = ex; current != null; current = current.InnerException)
            {
                if (current is FailedToUnprotectWorkbookException)
                    return true;
            }
            return false;
        }

        private async Task ReportScheduledDistributionFailureIfNeeded(Exception ex)
        {
            if (!_settings.IsDistributionScheduledForRun)
                return;

            // Unprotection failures get a short message: with no configured password, one was
            // needed; with a non-empty password, it was wrong. Every other error reports the full
            // ex.ToString() text, stack trace included.
            var message = IsUnprotectionFailure(ex)
                ? (string.IsNullOrEmpty(_settings.WorkbookPassword) ? "This workbook requires a password" : "The provided password is incorrect")
                : ex.ToString();
            await _scheduledDistributionRunStatusNotifier
                .NotifyAsync(new DistributionFailureNotification($"Error running distribution: {message}"));

            // The message box handler runs only after the failure notification has been awaited.
            _messageBoxErrorHandler.HandleIfNeeded(ex);
        }

        #endregion
        #region Logging

        private void Trace(string message)
        {
            Trace(message, null);
        }

        private void Trace(string message, IDictionary<string, string> properties)
        {
            // The hash entry comes first and the properties are appended after it. Null properties
            // add nothing. ToDictionary throws ArgumentException if properties also contain a
            // WorkbookNameHash key, so callers must not pass one.
            var eventProps = new Dictionary<string, string>
                {
                    {"WorkbookNameHash", _getNxWorkbookNameHash.Get(_workbookName)},
                }
                .Concat(properties ?? new Dictionary<string, string>())
                .ToDictionary(x => x.Key, x => x.Value);

            _telemetry.Instance.TrackTrace($"[interop-request-handler] {message}", eventProps);
        }

        #endregion

        private async Task QuitExcelIfDistributedOnScheduleAsync()
        {
            if (!_settings.IsDistributionScheduledForRun)
                return;

            // The alerts scope is disposed only when the method ends, so it stays open across
            // Close and Quit.
            await using var _ = await _noExcelAlertsScopeFactory.CreateAsync();

            await _scheduledDistributionRunStatusNotifier
                .NotifyAsync(new DistributionProgressNotification($"Closing the workbook..."));

            await _switchToMacroContext.YieldAsync();
            // Looked up again by the name stored in Start. A missing workbook throws
            // ImpossibleExecutionFlowException out of the finally block of HandleRequest.
            Excel._Workbook? workbook = _findWorkbook.FindByName(_workbookName);
            if (workbook is null)
                throw new ImpossibleExecutionFlowException("Workbook is not found");

            var app = workbook.Application;
            // The application reference is taken before closing. Close(false) closes the workbook
            // without saving, and then the whole application quits.
            workbook.Close(false);
            app.Quit();

            // Cancelling makes the Start loop exit at its next check instead of waiting for
            // another request.
            _terminationTokenSource.TryCancel();
        }
    }
}
