/*
 * Sends VBA command requests for one workbook over the embedded web socket server, optionally
 * reading back one response. Initialize must set the workbook name before any send. Every call
 * uses one token linked to app shutdown, so Shutdown, Dispose or app shutdown cancels sends and
 * receives in progress and all later ones.
 */
namespace Talbevia.NX.Tools.VbaInterop
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Communication;
    using Reports.Core.ResourceManagement;
    using Reports.Core.Shutdown;

    public class VbaInteropHandler : ManagedDisposableBase, IVbaInteropHandler
    {
        private readonly IEmbeddedWebSocketServer _webSocketServer;
        private readonly CancellationTokenSource _tokenSource;
        private string _workbookName;

        public VbaInteropHandler(IEmbeddedWebSocketServer webSocketServer, IShutdownCancellationManager shutdownCancellationManager)
        {
            _webSocketServer = webSocketServer;
            _tokenSource = CancellationTokenSource.CreateLinkedTokenSource(shutdownCancellationManager.Token);
        }

        /// <summary>
        /// Until this runs, _workbookName is null and sends carry no workbook.
        /// </summary>
        public void Initialize(string workbookName) => _workbookName = workbookName;

        public void Shutdown() => _tokenSource.Cancel();

        public async Task SendRequestAsync(VbaInteropRequest request)
        {
            await _webSocketServer.SendToAddinAsync(_workbookName, request, _tokenSource.Token);
        }

        /// <summary>
        /// The response is the next VbaInteropResponse received for this workbook after the send,
        /// so replies pair with requests only by order.
        /// </summary>
        public async Task<VbaInteropResponse> SendRequestAndGetResponseAsync(VbaInteropRequest request)
        {
            await _webSocketServer.SendToAddinAsync(_workbookName, request, _tokenSource.Token);
            return await _webSocketServer.ReceiveFromAddinAsync<VbaInteropResponse>(_workbookName, _tokenSource.Token, false);
        }

        /// <summary>
        /// Dispose cancels the token in the same way as Shutdown.
        /// </summary>
        protected override void OnDispose() => Shutdown();
    }
}
