/*
 * Awaiting it always suspends, since IsCompleted is false, and the rest of the async method is
 * queued through IRunOnMainThread.BeginInvoke. GetAwaiter returns the same instance.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public class QueueToMainThreadAwaiter: IQueueToMainThreadAwaiter
    {
        private readonly IRunOnMainThread _runOnMainThread;

        public QueueToMainThreadAwaiter(IRunOnMainThread runOnMainThread)
        {
            _runOnMainThread = runOnMainThread;
        }

        public bool IsCompleted => false;

        public void OnCompleted(Action continuation)
        {
            _runOnMainThread.BeginInvoke(continuation);
        }

        public void GetResult() { }

        public IAwaiter GetAwaiter()
        {
            return this;
        }
    }
}
