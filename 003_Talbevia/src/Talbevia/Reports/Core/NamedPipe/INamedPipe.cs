/*
 * Contract for sending one string message and receiving one message, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.NamedPipe
{
    public interface INamedPipe
    {
        void Send(string content);
        Task<string> ReceiveAsync(CancellationToken cancellationToken);
    }
}
