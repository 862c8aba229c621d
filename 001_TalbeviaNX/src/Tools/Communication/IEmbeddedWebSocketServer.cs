/*
 * Contract for a WebSocket server keyed by workbook name: it sends and receives typed messages
 * with the add-in, waits for a workbook's socket and closes it. Each wait takes a cancellation
 * token and an optional retry-indefinitely flag that defaults to false.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.NX.Tools.Communication
{
    public interface IEmbeddedWebSocketServer
    {
        void Start();

        Task<T> ReceiveFromAddinAsync<T>(
            string workbookName,
            CancellationToken token,
            bool shouldRetryIndefinitely = false
        );

        Task SendToAddinAsync<T>(string workbookName, T response, CancellationToken token);

        Task<IWorkbookSocket> WaitForSocketByWorkbookNameAsync(
            string workbookName,
            CancellationToken cancellationToken,
            bool shouldRetryIndefinitely = false
        );

        Task CloseWorkbookSocketAsync(string workbookName);
    }
}
