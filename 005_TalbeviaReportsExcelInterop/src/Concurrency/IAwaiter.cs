/*
 * Because it has GetAwaiter, IsCompleted, GetResult and INotifyCompletion.OnCompleted, an instance
 * can be used directly with await.
 */
using System.Runtime.CompilerServices;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public interface IAwaiter: INotifyCompletion
    {
        bool IsCompleted { get; }

        void GetResult();

        IAwaiter GetAwaiter();
    }
}
