/*
 * Exposes Rx's ImmediateScheduler.Instance behind IImmediateScheduler. Actions run synchronously
 * on the calling thread, and the overloads with a due time block that thread until the time
 * arrives.
 */
using System;
using System.Reactive.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public class ImmediateSchedulerWrapper : IImmediateScheduler
    {
        public DateTimeOffset Now => ImmediateScheduler.Instance.Now;

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => ImmediateScheduler.Instance.Schedule(state, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) => ImmediateScheduler.Instance.Schedule(state, dueTime, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => ImmediateScheduler.Instance.Schedule(state, dueTime, action);

        /// <summary>
        /// A shared instance for use where no injected scheduler is at hand; the wrapper holds no
        /// state of its own.
        /// </summary>
        public static readonly ImmediateSchedulerWrapper Instance = new ImmediateSchedulerWrapper();
    }
}
