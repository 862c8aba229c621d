/*
 * Sends one string to, or awaits one string from, a pipe.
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
