/*
 * Wraps another IBeginInvoke so an action is forwarded only when no save is running and, if
 * configured, after VBA-originated code elsewhere has finished. RunAsync first waits for the save
 * flag to clear, then optionally polls the VBA flag, then hands the action to the wrapped invoker.
 * On the main thread it checks again, and if a save began in between it restarts the whole
 * sequence. One TaskCompletionSource carries the outcome through any restarts, and the shutdown
 * token can cancel each stage.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Shutdown;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public abstract class PreventObjectModelCorruptionBeginInvoke: IBeginInvoke
    {
        public static readonly TimeSpan BackgroundTasksWaitingForVbaToFinishExecutionPollingInterval = TimeSpan.FromMilliseconds(100);

        private readonly IIsSaveInProgressObservable _isSaveInProgressObservable;
        private readonly IAsyncExecutor _asyncExecutor;
        private readonly IBeginInvoke _wrappedBeginInvoke;
        private readonly IDelay _delay;
        private readonly IIsVbaExecutionContext _isVbaExecutionContext;
        private readonly IGetIsCurrentThreadMain _getIsCurrentThreadMain;
        private readonly IShutdownCancellationManager _globalShutdownCancellationManager;
        private readonly bool _shouldWaitForVbaToFinishIfNeeded;

        public PreventObjectModelCorruptionBeginInvoke(
            IIsSaveInProgressObservable isSaveInProgressObservable,
            IAsyncExecutor asyncExecutor,
            IBeginInvoke wrappedBeginInvoke,
            IDelay delay,
            IIsVbaExecutionContext isVbaExecutionContext,
            IGetIsCurrentThreadMain getIsCurrentThreadMain,
            IShutdownCancellationManager globalShutdownCancellationManager,
            bool shouldWaitForVbaToFinishIfNeeded)
        {
            _isSaveInProgressObservable = isSaveInProgressObservable;
            _asyncExecutor = asyncExecutor;
            _wrappedBeginInvoke = wrappedBeginInvoke;
            _delay = delay;
            _isVbaExecutionContext = isVbaExecutionContext;
            _getIsCurrentThreadMain = getIsCurrentThreadMain;
            _globalShutdownCancellationManager = globalShutdownCancellationManager;
            _shouldWaitForVbaToFinishIfNeeded = shouldWaitForVbaToFinishIfNeeded;
        }

        [ExcludeFromCodeCoverage]
        public void BeginInvoke(Action action)
        {
            // Fire-and-forget: the returned task, including any action exception or cancellation,
            // is discarded.
            RunAsync(action);
        }

        public Task RunAsync(Action action)
        {
            return RunAsync(action, new TaskCompletionSource<bool>());
        }

        // rule S4457: https://rules.sonarsource.com/csharp/RSPEC-4457
        // suppression comment: https://github.com/SonarSource/sonarcloud-github-c-sharp/issues/372
        // ReSharper disable once S4457
        private async Task RunAsync(Action action, TaskCompletionSource<bool> taskCompletionSource)
        {
            var cancellationToken = _globalShutdownCancellationManager.Token;

            #region Stopping when save in progress

            // A cancelled token, or a save stream that completes before reporting false, cancels
            // NextAsync. RunAsync then ends as cancelled without running the action.
            if (_isSaveInProgressObservable.CurrentIsSaveInProgress)
            {
                // If save is in progress then wait for it to finish
                await _isSaveInProgressObservable.IsSaveInProgress
                    .Where(x => !x)
                    .NextAsync(cancellationToken);
            }

            #endregion

            #region Waiting for VBA to finish (if needed)

            // Polling is skipped on the main thread and when the flag is already clear.
            if (_shouldWaitForVbaToFinishIfNeeded &&
                _isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere &&
                !_getIsCurrentThreadMain.IsCurrentThreadMain)
            {
                // Wait for VBA (which is running on another thread)
                do
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // The do-while waits one 100 ms interval before each re-check. If VBA finishes
                    // 250 ms in, the loop runs three delays, about 300 ms.
                    await _delay.DelayAsync(BackgroundTasksWaitingForVbaToFinishExecutionPollingInterval, cancellationToken);
                } while (_isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere);
            }

            #endregion

            cancellationToken.ThrowIfCancellationRequested();

            // Run on main thread
            _wrappedBeginInvoke.BeginInvoke(() =>
            {
                // IMPORTANT: all code entering here must be on main thread (guaranteed by _wrappedBeginInvoke)

                if (cancellationToken.IsCancellationRequested)
                {
                    // The await at the end of the outer RunAsync then throws
                    // TaskCanceledException.
                    taskCompletionSource.SetCanceled();
                    return;
                }

                // A save can begin after the earlier wait and before this callback runs.
                if (_isSaveInProgressObservable.CurrentIsSaveInProgress)
                {
                    // Wait for save to end - but do not block other tasks from being scheduled first
                    _asyncExecutor.ExecuteAsync(() => RunAsync(action, taskCompletionSource).ContinueWith(task =>
                    {
                        if (task.IsCanceled)
                            taskCompletionSource.TrySetCanceled();
                        else if (task.IsFaulted)
                            taskCompletionSource.TrySetException(task.Exception.InnerExceptions);
                    }));
                    return;
                }

                try
                {
                    // An exception from the action lands in the completion source and resurfaces
                    // at the await below, not on the main thread.
                    action();
                    taskCompletionSource.SetResult(true);
                }
                catch (Exception exception)
                {
                    taskCompletionSource.SetException(exception);
                }
            });
            await taskCompletionSource.Task;
        }
    }
}
