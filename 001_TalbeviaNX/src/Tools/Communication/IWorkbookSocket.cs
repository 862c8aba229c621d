using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.NX.Tools.Communication
{
    /// <summary>
    /// The socket of one connected workbook. Incoming messages are queued as JSON text and taken
    /// off the queue only once they deserialize as the type asked for.
    /// </summary>
    public interface IWorkbookSocket : IDisposable
    {
        string WorkbookName { get; }

        WebSocketState State { get; }

        bool IsDisposed { get; }

        Task SendToWorkbookAsync<T>(T message, CancellationToken cancellationToken);

        Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken);

        void EnqueueIncomingMessage(string message);

        bool TryDequeueIncomingMessageAs<T>(out T message);

        Task CloseAsync();
    }
}
