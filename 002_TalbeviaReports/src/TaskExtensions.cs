using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Waits for the task, or stops waiting with OperationCanceledException as soon as the token
        /// is cancelled. The task itself is not stopped: it runs on, and whatever it ends with is no
        /// longer awaited. With no token the task is simply awaited.
        /// </summary>
        public static async Task WaitOrCancel(this Task task, CancellationToken? cancellationToken = null)
        {
            if (cancellationToken is not CancellationToken token || !token.CanBeCanceled)
            {
                await task;
                return;
            }

            var cancelled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (token.Register(() => cancelled.TrySetResult(true)))
            {
                if (await Task.WhenAny(task, cancelled.Task) != task)
                    throw new OperationCanceledException(token);
            }

            await task;
        }

        public static async Task<TResult> WaitOrCancel<TResult>(this Task<TResult> task, CancellationToken? cancellationToken = null)
        {
            await ((Task)task).WaitOrCancel(cancellationToken);

            return await task;
        }
    }
}
