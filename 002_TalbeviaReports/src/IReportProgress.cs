/*
 * Receives progress messages, plain or formatted from string arguments, and supplies a
 * cancellation token.
 */
using System.Threading;

namespace Talbevia.Reports.Core.Util
{
    public interface IReportProgress
    {
        void Report(string progressMessage);
        void Report(string progressFormat, params string[] args);
        CancellationToken CancellationToken { get; }
    }
}
