/*
 * Read-only WebSocket connection settings: host, port, secure flag, sub-protocol and message type.
 */
using System.Net.WebSockets;

namespace Talbevia.NX.Tools.Communication
{
    public interface IWebSocketSettings
    {
        string Host { get; }
        int Port { get; }
        bool IsSecure { get; }
        string SubProtocol { get; }
        WebSocketMessageType MessageType { get; }
    }
}
