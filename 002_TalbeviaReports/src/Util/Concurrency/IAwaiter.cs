/*
 * Satisfies the await pattern on its own: GetAwaiter returns an IAwaiter that has IsCompleted,
 * GetResult and OnCompleted.
 */
using System.Runtime.CompilerServices;

namespace Talbevia.Reports.Util.Concurrency
{
    public interface IAwaiter : INotifyCompletion
    {
        bool IsCompleted { get; }
        void GetResult();
        IAwaiter GetAwaiter();
    }
}
