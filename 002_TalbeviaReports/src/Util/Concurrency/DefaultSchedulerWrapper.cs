/*
 * Exposes Rx's DefaultScheduler.Instance behind IDefaultScheduler, forwarding Now and every
 * Schedule overload unchanged, so actions run asynchronously on the scheduler's background
 * threads. Callers take the scheduler as a dependency instead of reaching for the static instance.
 */
using System;
using System.Reactive.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public class DefaultSchedulerWrapper : IDefaultScheduler
    {
        public DateTimeOffset Now => DefaultScheduler.Instance.Now;

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => DefaultScheduler.Instance.Schedule(state, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) => DefaultScheduler.Instance.Schedule(state, dueTime, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => DefaultScheduler.Instance.Schedule(state, dueTime, action);
    }
}
