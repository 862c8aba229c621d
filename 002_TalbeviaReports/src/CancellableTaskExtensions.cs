using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Reports
{
    public static class CancellableTaskExtensions
    {
        /// <summary>
        /// Waits for the task until the token is cancelled, then throws OperationCanceledException.
        /// The task itself is not stopped and may still finish later. A null token waits for the
        /// task alone.
        /// </summary>
        public static async Task WaitOrCancel(this Task task, CancellationToken? cancellationToken)
        {
            if (cancellationToken is { } token && token.CanBeCanceled)
            {
                var cancelled = new TaskCompletionSource<bool>();
                using (token.Register(() => cancelled.TrySetResult(true)))
                {
                    if (await Task.WhenAny(task, cancelled.Task) != task)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                }
            }

            await task;
        }

        public static async Task<TResult> WaitOrCancel<TResult>(this Task<TResult> task, CancellationToken? cancellationToken)
        {
            await ((Task)task).WaitOrCancel(cancellationToken);
            return await task;
        }
    }
}
