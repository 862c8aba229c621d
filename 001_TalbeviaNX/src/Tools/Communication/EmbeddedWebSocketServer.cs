/*
 * Runs a local WebSocket server that lets workbooks exchange JSON messages with this process,
 * keyed by normalized workbook name. Start launches the listener and two background loops at most
 * once per instance. One loop accepts connections, stores each socket in a shared map, sends the
 * socket the tools version and starts a reader for it; the other loop sweeps the map every 5
 * seconds. Each reader queues raw message text on its socket, and ReceiveFromAddinAsync polls that
 * queue every 100 ms until the head message deserializes as the requested type. Readiness checks
 * also clean up: any socket that is neither open nor connecting is disposed.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.Core.Versioning;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.NX.Tools.Communication
{
    public class EmbeddedWebSocketServer : ManagedAsyncDisposableBase, IEmbeddedWebSocketServer
    {
        /// <summary>
        /// Chunk size for each ReceiveAsync call; longer messages are assembled from several reads
        /// in ReadFromSocketAsync.
        /// </summary>
        private const int _socketReadBufferSizeInBytes = 4 * 1024;

        /// <summary>
        /// Keys are normalized names, so 'Sales.xlsx' and 'Sales' share one entry, and a new
        /// connection under the same name replaces the stored socket. Disposed sockets stay here
        /// until they are replaced; lookups skip them because CheckSocketIsReady returns false.
        /// </summary>
        private readonly ConcurrentDictionary<string, IWorkbookSocket> _socketByWorkbookName = new();
        private readonly IWorkbookSocketListener _listener;
        private readonly ITaskRunner _taskRunner;
        private readonly IDelay _delay;
        private readonly IGetAppVersion _getAppVersion;
        private readonly ITelemetry _telemetry;
        private readonly IErrorTelemetry _errorTelemetry;
        /// <summary>
        /// Is 0 until the background loops are launched, then 1; nothing sets it back to 0.
        /// </summary>
        private int _messageLoopStatus;

        public EmbeddedWebSocketServer(
            [NotNull] IWorkbookSocketListener listener,
            [NotNull] ITaskRunner taskRunner,
            [NotNull] IDelay delay,
            [NotNull] IGetAppVersion getAppVersion,
            [NotNull] ITelemetry telemetry,
            [NotNull] IErrorTelemetry errorTelemetry)
        {
            _telemetry = telemetry;
            _errorTelemetry = errorTelemetry;
            _listener = listener;
            _taskRunner = taskRunner;
            _delay = delay;
            _getAppVersion = getAppVersion;
        }

        /// <summary>
        /// Returns at once if the listener already runs. Startup failures go to error telemetry and
        /// are not rethrown.
        /// </summary>
        public void Start()
        {
            if (_listener.IsListening)
            {
                return;
            }

            try
            {
                _listener.Start();
                EnsureMessageLoopIsRunning();
            }
            catch (Exception e)
            {
                _errorTelemetry.TrackErrorIfNeeded(e);
            }
        }

        /// <summary>
        /// Waits for a ready socket: about one second, or without limit when
        /// shouldRetryIndefinitely is true. Throws SocketNotReadyException once the socket stops
        /// being open or connecting. Throws InvalidOperationException when the message deserializes
        /// to null, as a JSON literal null does.
        /// </summary>
        public async Task<T> ReceiveFromAddinAsync<T>(string workbookName, CancellationToken token, bool shouldRetryIndefinitely)
        {
            workbookName =  Utils.NormalizeWorkbookName (workbookName);
            
            IWorkbookSocket workbookSocket = await WaitForSocketByWorkbookNameAsync(workbookName, token, shouldRetryIndefinitely);                        

            while (CheckSocketIsReady(workbookSocket))
            {
                // Only the queue head is tried. If it does not deserialize as T, it stays queued
                // and this loop keeps polling.
                if (workbookSocket.TryDequeueIncomingMessageAs(out T message))
                {
                    if (message == null)
                    {
                        throw new InvalidOperationException($"Received null request from workbook '{workbookName}'");
                    }

                    return message;
                }

                await _delay.DelayAsync(TimeSpan.FromMilliseconds(100), token); // 0.1 seconds
            }

            throw new SocketNotReadyException(workbookName);
        }

        /// <summary>
        /// Uses the default ten-attempt wait, so sending to a workbook that has not connected fails
        /// with SocketNotReadyException after about one second.
        /// </summary>
        public async Task SendToAddinAsync<T>(string workbookName, T response, CancellationToken token)
        {
            workbookName = Utils.NormalizeWorkbookName(workbookName);
            var workbookSocket = await WaitForSocketByWorkbookNameAsync(workbookName, token);

            Trace($"Sending message to workbook '{workbookName}'.", response);

            await workbookSocket.SendToWorkbookAsync(response, token);
        }

        /// <summary>
        /// The socket is only closed here and stays in the map; it is disposed at the next
        /// readiness check that sees it closed.
        /// </summary>
        public async Task CloseWorkbookSocketAsync(string workbookName)
        {
            workbookName = Utils.NormalizeWorkbookName(workbookName);
            if (!_socketByWorkbookName.TryGetValue(workbookName, out var socket))
            {
                return;
            }

            Trace($"Closing connection to workbook '{workbookName}'.");
            await socket.CloseAsync();
        }

        private void EnsureMessageLoopIsRunning()
        {
            // Only one thread can execute the message loop. We choose that thread by atomically changing '_messageLoopStatus' from 0 to 1.
            // Other threads will just exit this method immediately.
            if (Interlocked.CompareExchange(ref _messageLoopStatus, 1, 0) == 1)
            {
                return;
            }

            Trace("Starting the message loop.");
            // Both loops are fire-and-forget through the task runner and run while the listener is
            // listening.
            _taskRunner.Run(AcceptWebSocketClientsAsync);
            _taskRunner.Run(CleanUpUnusedSocketsAsync);
        }

        private async Task AcceptWebSocketClientsAsync()
        {
            while (_listener.IsListening)
            {
                IWorkbookSocket socket = null;
                try
                {
                    socket = await _listener.AcceptWorkbookSocketAsync();
                    // Null means the listener answered the request with 400, because the workbook
                    // parameter was missing or the request was not a WebSocket upgrade.
                    if (socket == null)
                    {
                        continue;
                    }

                    // If a socket with the same name is already stored, the update callback
                    // disposes it when it is no longer open, then stores the new socket.
                    _socketByWorkbookName.AddOrUpdate(Utils.NormalizeWorkbookName(socket.WorkbookName), socket, (_, existingSocket) =>
                    {
                        CheckSocketIsReady(existingSocket);
                        return socket;
                    });

                    Trace($"Workbook '{socket.WorkbookName}' connected.");

                    // Immediately send the version information to the ExcelAddin
                    await SendToAddinAsync(socket.WorkbookName, new ToolsVersionInfo { Version = _getAppVersion.VersionWithBitness }, CancellationToken.None);

                    // Each socket gets its own reader task, and the accept loop goes straight back
                    // to waiting for the next connection.
                    _taskRunner.Run(() => ListenToIncomingSocketMessages(socket));
                }
                catch (HttpListenerException) when (!_listener.IsListening)
                {
                    CheckSocketIsReady(socket);
                    break;
                }
                catch (Exception e)
                {
                    _errorTelemetry.TrackErrorIfNeeded(e);

                    CheckSocketIsReady(socket);
                    await _delay.DelayAsync(TimeSpan.FromMilliseconds(1000), CancellationToken.None);
                }
            }
        }

        /// <summary>
        /// Each complete message is decoded as UTF-8 and queued unparsed; deserialization waits for
        /// ReceiveFromAddinAsync. The read sits outside the try, so a failed read ends this task.
        /// </summary>
        private async Task ListenToIncomingSocketMessages(IWorkbookSocket socket)
        {
            while (_listener.IsListening && CheckSocketIsReady(socket))
            {
                using var stream = await ReadFromSocketAsync(socket, CancellationToken.None);
                
                try
                {
                    var json = Encoding.UTF8.GetString(stream.ToArray());
                    socket.EnqueueIncomingMessage(json);

                    Trace($"Received message from workbook '{socket.WorkbookName}'. Message: '{json}'");
                }
                catch (Exception e)
                {
                    _errorTelemetry.TrackErrorIfNeeded(e);
                }
            }
        }

        /// <summary>
        /// Disposes closed sockets even when nobody is sending or receiving on them.
        /// </summary>
        private async Task CleanUpUnusedSocketsAsync()
        {
            while (_listener.IsListening)
            {
                foreach (var socket in _socketByWorkbookName.Values)
                {
                    CheckSocketIsReady(socket);
                }

                await _delay.DelayAsync(TimeSpan.FromMilliseconds(5000), CancellationToken.None); // 5 seconds
            }
        }

        /// <summary>
        /// Serves both as a test and as cleanup: Open or Connecting returns true, null returns
        /// false, and any other state disposes the socket once, traces a disconnect and returns
        /// false.
        /// </summary>
        private bool CheckSocketIsReady(IWorkbookSocket socket)
        {
            if (socket == null)
            {
                return false;
            }

            if (socket?.State is WebSocketState.Open or WebSocketState.Connecting)
            {
                return true;
            }

            if (!socket.IsDisposed)
            {
                socket.Dispose();
                Trace($"Workbook '{socket.WorkbookName}' disconnected.");
            }

            return false;
        }

        /// <summary>
        /// Expects an already normalized name, because the map keys are normalized.
        /// </summary>
        public async Task<IWorkbookSocket> WaitForSocketByWorkbookNameAsync(string workbookName, CancellationToken cancellationToken, bool shouldRetryIndefinitely = false)
        {
            // Wait for the WebSocket to be created. With the current implementation, this method is called before the actual WebSocket is created.
            int retryAttemptsLeft = 10;
            // When shouldRetryIndefinitely is true, the || short-circuits and the counter never
            // moves. Otherwise the post-decrement test passes for 10 down to 1, giving exactly ten
            // attempts 100 ms apart.
            while (shouldRetryIndefinitely || retryAttemptsLeft-- > 0)
            {
                if (_socketByWorkbookName.TryGetValue(workbookName, out var socket) && CheckSocketIsReady(socket))
                {
                    return socket;
                }

                await _delay.DelayAsync(TimeSpan.FromMilliseconds(100), cancellationToken); // 0.1 seconds
            }

            throw new SocketNotReadyException(workbookName);
        }

        /// <summary>
        /// Appends frames until EndOfMessage. For example, a 10,000-byte message takes at least
        /// three reads with the 4096-byte buffer (4096 + 4096 + 1808). The caller disposes the
        /// returned stream.
        /// </summary>
        private async Task<MemoryStream> ReadFromSocketAsync(IWorkbookSocket socket, CancellationToken token)
        {
            MemoryStream stream = null;

            try
            {
                var buffer = new byte[_socketReadBufferSizeInBytes];
                stream = new MemoryStream();

                System.Net.WebSockets.WebSocketReceiveResult readResult;
                do
                {
                    readResult = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                    stream.Write(buffer, 0, readResult.Count); // Collect the message.
                } while (!readResult.EndOfMessage);

                return stream;
            }
            catch (Exception)
            {
                // The partial stream is disposed here because the caller never receives it.
                stream?.Dispose();

                throw;
            }
        }

        private void Trace(string message, object properties = null)
        {
            _telemetry.TrackTrace($"[web-socket-server] {message}", properties?.ToTelemetryDictionary());
        }

        protected override async Task OnDisposeAsync()
        {
            // Stopping first makes every loop's IsListening check fail before the stored sockets
            // are closed.
            _listener.Stop();

            foreach (var socket in _socketByWorkbookName.Values)
            {
                try
                {
                    // Close errors are ignored so that one broken socket does not stop the rest
                    // from being closed and disposed.
                    await socket.CloseAsync();
                }
                catch (Exception)
                {
                    // Ignored.
                }

                socket.Dispose();
            }
        }
    }
}
