using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Talbevia.Reports.Core.ResourceManagement;
using SerializableAttribute = System.SerializableAttribute;

namespace Talbevia.NX.Tools.Communication
{
    /// <summary>
    /// Wraps one WebSocket per workbook. Sends go one at a time, and received JSON strings are
    /// queued until a caller asks for a matching type.
    /// </summary>
    public class WorkbookSocket : ManagedDisposableBase, IWorkbookSocket
    {
        /// <summary>
        /// Shared by all sockets. Disallowing unmapped members makes JSON with properties T lacks
        /// fail to deserialize, which is how TryDequeueIncomingMessageAs tells message types apart.
        /// </summary>
        [NotNull]
        public static readonly JsonSerializerOptions JsonSerializerOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) },
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            IncludeFields = true,
            UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
        };

        private readonly WebSocket _socket;
        private readonly WebSocketMessageType _messageType;
        private readonly SemaphoreSlim _socketWriteLock = new(1, 1); // Only 1 at a time to prevent: "An unhandled exception of type System.InvalidOperationException was thrown when sending data: 'There is already one outstanding 'SendAsync' call for this WebSocket instance. ReceiveAsync and SendAsync can be called simultaneously, but at most one outstanding operation for each of them is allowed at the same time.'"
        private readonly ConcurrentQueue<string> _incomingMessages = new();

        public WorkbookSocket(string workbookName, WebSocket socket, WebSocketMessageType messageType)
        {
            WorkbookName = workbookName;
            _socket = socket;
            _messageType = messageType;
        }

        public string WorkbookName { get; }

        public WebSocketState State => _socket.State;

        bool IWorkbookSocket.IsDisposed => IsDisposed;

        public async Task SendToWorkbookAsync<T>(T message, CancellationToken cancellationToken)
        {
            string serializedMessage = JsonSerializer.Serialize(message, JsonSerializerOptions);
            // Serialization happens before waiting, so the lock is held only for the send itself.
            await _socketWriteLock.WaitAsync(cancellationToken);

            try
            {
                await _socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(serializedMessage)), _messageType, endOfMessage: true, cancellationToken);
            }
            finally
            {
                _socketWriteLock.Release();
            }
        }

        public Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken)
        {
            return _socket.ReceiveAsync(buffer, cancellationToken);
        }

        public void EnqueueIncomingMessage(string message)
        {
            _incomingMessages.Enqueue(message);
        }

        /// <summary>
        /// A message leaves the queue only after it deserializes as T. Otherwise it stays at the
        /// head and later messages wait behind it.
        /// </summary>
        public bool TryDequeueIncomingMessageAs<T>(out T message)
        {
            if (_incomingMessages.TryPeek(out string peekedMessage))
            {
                try
                {
                    message = JsonSerializer.Deserialize<T>(peekedMessage, JsonSerializerOptions);
                    _incomingMessages.TryDequeue(out _); // Deserialization was successful, proceed with dequeuing the message
                    return true;
                }
                catch (JsonException)
                {
                }
            }

            message = default;
            return false;
        }

        public Task CloseAsync()
        {
            // This api requires a reason, to make it clear to the client why we are closing the connection
            return _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Close", CancellationToken.None);
        }

        protected override void OnDispose()
        {
            _socket.Dispose();
            _socketWriteLock.Dispose();
        }
    }
}
