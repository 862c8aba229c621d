using System.Threading.Tasks;

namespace Talbevia.NX.Tools.Communication
{
    public interface IWorkbookSocketListener
    {
        bool IsListening { get; }

        void Start();

        void Stop();

        /// <summary>
        /// Returns null for a request that was answered with Bad Request instead of becoming a
        /// socket.
        /// </summary>
        Task<IWorkbookSocket> AcceptWorkbookSocketAsync();
    }
}
