/*
 * Fixed connection settings: localhost, port 7005 and the subprotocol below. IsSecure and
 * MessageType are never assigned, so they stay false (plain http) and Text.
 */
using System.Net.WebSockets;
using JetBrains.Annotations;

namespace Talbevia.NX.Tools.Communication
{
    internal class WebSocketSettings : IWebSocketSettings
    {
        public bool IsSecure { get; }

        public WebSocketMessageType MessageType { get; }

        [NotNull]
        public string Host { get; } = "localhost";

        public int Port { get; } = 7005;

        [NotNull]
        public string SubProtocol { get; } = "interop-protocol-v1";
    }
}
