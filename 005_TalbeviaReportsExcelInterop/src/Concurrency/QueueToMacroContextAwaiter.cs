/*
 * An awaitable that never completes synchronously. Awaiting it always hands the rest of the async
 * method to IRunInMacroContext.BeginInvoke, and GetResult returns nothing.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public class QueueToMacroContextAwaiter: IQueueToMacroContextAwaiter
    {
        private readonly IRunInMacroContext _runInMacroContext;

        public QueueToMacroContextAwaiter(IRunInMacroContext runInMacroContext)
        {
            _runInMacroContext = runInMacroContext;
        }

        public bool IsCompleted => false;

        public void OnCompleted(Action continuation)
        {
            _runInMacroContext.BeginInvoke(continuation);
        }

        public void GetResult() {}

        public IAwaiter GetAwaiter()
        {
            return this;
        }
    }
}
