using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    /// <summary>
    /// A Rx.Net scheduler that schedules on the main thread.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class MainThreadDispatcherSchedulerBase : IScheduler
    {
        private readonly IDefaultScheduler _defaultScheduler;
        private readonly IBeginInvoke _beginInvoke;

        /// <summary>
        /// Time comes from the Rx default clock, not from the main thread, because only the
        /// execution of work is marshalled there.
        /// </summary>
        public DateTimeOffset Now => Scheduler.Now;

        /// <summary>
        /// A Rx.Net scheduler that schedules on the main thread.
        /// </summary>
        public MainThreadDispatcherSchedulerBase(IDefaultScheduler defaultScheduler, IBeginInvoke beginInvoke)
        {
            _defaultScheduler = defaultScheduler;
            _beginInvoke = beginInvoke;
        }

        /// <summary>Schedules an action to be executed.</summary>
        /// <param name="state">State passed to the action to be executed.</param>
        /// <param name="action">Action to be executed.</param>
        /// <returns>The disposable object used to cancel the scheduled action (best effort).</returns>
        /// <exception cref="ArgumentNullException"><paramref name="action" /> is <c>null</c>.</exception>
        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            // The token is only read when the queued delegate runs, so disposing the return value
            // skips actions that have not started yet but cannot stop one already running.
            var cancellationDisposable = new CancellationDisposable();

            _beginInvoke.BeginInvoke(() =>
            {
                // Cancellation is checked on the main thread just before running, which is the
                // last point at which disposal can still take effect.
                if (cancellationDisposable.Token.IsCancellationRequested)
                {
                    return;
                }

                // The IDisposable returned by the action is discarded, so disposing the outer
                // handle does not reach any work the action itself scheduled.
                action(this, state);
            });

            return cancellationDisposable;
        }


        /// <summary>
        ///    Schedules an action to be executed after dueTime.
        /// </summary>
        /// <param name="state">State passed to the action to be executed.</param>
        /// <param name="dueTime">Relative time after which to execute the action.</param>
        /// <param name="action">Action to be executed.</param>
        /// <returns>The disposable object used to cancel the scheduled action (best effort).</returns>
        /// <exception cref="ArgumentNullException"><paramref name="action" /> is <c>null</c>.</exception>
        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            // simplified implementation using default scheduler (delay and schedule on main - thread already shcedules on main when due):
            return _defaultScheduler.Schedule(state, dueTime, (scheduler, d2) => Schedule(d2, (_, c) => action(_, c)));
        }

        /// <summary>
        ///    Schedules an action to be executed at dueTime.
        /// </summary>
        /// <param name="state">State passed to the action to be executed.</param>
        /// <param name="dueTime">Absolute time at which to execute the action.</param>
        /// <param name="action">Action to be executed.</param>
        /// <returns>The disposable object used to cancel the scheduled action (best effort).</returns>
        /// <exception cref="ArgumentNullException"><paramref name="action" /> is <c>null</c>.</exception>
        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            // The wait happens on the default scheduler and only the due callback is re-posted to
            // the main thread, so the main thread is never held up by a timer.
            return _defaultScheduler.Schedule(state, dueTime, (scheduler, d2) => Schedule(d2, (_, c) => action(_, c)));
        }
    }
}
