/*
 * Runs a background loop for one workbook that receives VbaCallbackRequest messages over the
 * embedded web socket server and dispatches them. Refresh-complete messages go to
 * INotifyRefreshCompleted. Operation-complete messages go to INotifyOperationCompleted with the
 * named operation. Start sets the workbook and launches the loop through the task runner. Stop or
 * Dispose cancels a token that is linked to app shutdown, so shutdown also ends the loop.
 */
namespace Talbevia.NX.Tools.VbaInterop.Callbacks;

using System;
using System.Threading;
using System.Threading.Tasks;
using Communication;
using Reports.Core.Analytics;
using Reports.Core.ResourceManagement;
using Reports.Core.Shutdown;

public class VbaCallbackRequestListener : ManagedDisposableBase, IVbaCallbackRequestListener
{
    private readonly IErrorTelemetry _errorTelemetry;
    private readonly INotifyOperationCompleted _notifyOperationCompleted;
    private readonly INotifyRefreshCompleted _notifyRefreshCompleted;
    private readonly IWorkbookSocketListener _socketListener;
    private readonly ITaskRunner _taskRunner;
    private readonly ITelemetry _telemetry;
    /// <summary>
    /// Linked to the shutdown token, so cancelling either this source or shutdown cancels the
    /// loop's token.
    /// </summary>
    private readonly CancellationTokenSource _terminationTokenSource;
    private readonly IEmbeddedWebSocketServer _webSocketServer;
    private bool _isRunning;
    /// <summary>
    /// Set by Start before the loop runs; every receive is addressed with this name.
    /// </summary>
    private string _workbookName = string.Empty;

    public VbaCallbackRequestListener(
        IEmbeddedWebSocketServer webSocketServer,
        IWorkbookSocketListener socketListener,
        ITaskRunner taskRunner,
        INotifyRefreshCompleted notifyRefreshCompleted,
        INotifyOperationCompleted notifyOperationCompleted,
        IShutdownCancellationManager shutdownCancellationManager,
        IErrorTelemetry errorTelemetry,
        ITelemetry telemetry)
    {
        _webSocketServer = webSocketServer;
        _socketListener = socketListener;
        _taskRunner = taskRunner;
        _notifyRefreshCompleted = notifyRefreshCompleted;
        _notifyOperationCompleted = notifyOperationCompleted;
        _errorTelemetry = errorTelemetry;
        _telemetry = telemetry;
        _terminationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(shutdownCancellationManager.Token);
    }

    /// <summary>
    /// Call once per listener. The name and flag are set before the task starts so the loop sees
    /// them on its first check.
    /// </summary>
    public void Start(string workbookName)
    {
        _workbookName = workbookName;
        _isRunning = true;

        _taskRunner.Run(RunListenerAsync);
    }

    /// <summary>
    /// Clearing the flag stops the loop at its next check, and cancelling the token makes the next
    /// ThrowIfCancellationRequested end it.
    /// </summary>
    public void Stop()
    {
        _isRunning = false;
        _terminationTokenSource.TryCancel();
    }

    private async Task RunListenerAsync()
    {
        var token = _terminationTokenSource.Token;

        // The loop also ends once the socket listener stops listening, even without Stop.
        while (_isRunning && _socketListener.IsListening)
        {
            try
            {
                // Turns cancellation into an OperationCanceledException, which the catch below
                // uses to leave the loop.
                token.ThrowIfCancellationRequested();

                var request = await _webSocketServer.ReceiveFromAddinAsync<VbaCallbackRequest>(_workbookName, token, true);

                // A Type not listed here is received and ignored.
                switch (request.Type)
                {
                    case VbaCallbackType.OnRefreshComplete:
                        _notifyRefreshCompleted.NotifyRefreshCompleted();
                        break;
                    case VbaCallbackType.OnOperationComplete:
                        if (request.OperationName is null)
                        {
                            _telemetry.TrackTrace("[vba-callback-request-listener] Operation name not specified for operation complete callback, skipping...");
                            break;
                        }

                        // Awaited inside the loop, so the next message is not read until the
                        // callbacks for this one have finished.
                        await _notifyOperationCompleted.InvokeCallbacksAsync(request.OperationName.Value, token);
                        break;
                }
            }
            catch (SocketNotReadyException) { } // ignore
            catch (OperationCanceledException)
            {
                _telemetry.TrackTrace("[vba-callback-request-listener] Terminating due to OperationCanceledException...");
                _isRunning = false;
                // Cancellation is the only exception that ends the loop.
                break;
            }
            catch (Exception e)
            {
                // Other errors are recorded, and the loop continues with the next receive.
                _errorTelemetry.TrackErrorIfNeeded(e);
            }
        }
    }

    protected override void OnDispose()
    {
        _terminationTokenSource.Cancel();
    }
}
