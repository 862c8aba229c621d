/*
 * Extends the auto-mocking test base so every scheduler abstraction resolves to one shared
 * TestScheduler, putting timed and dispatched work under a virtual clock the test advances itself.
 * TestSchedulerWrapper adapts the Rx TestScheduler to the four scheduler interfaces by forwarding
 * each call.
 */
using System;
using System.Reactive.Concurrency;
using Autofac;
using Microsoft.Reactive.Testing;
using Moq;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.Tests
{
    public class AutoMockingReactiveTestsBase : Core.Tests.AutoMockingTestsBase
    {
        // Backing field not used because the mocker is resolving the test scheduler somewhere.
        protected TestScheduler TestScheduler => Mocker.Container.Resolve<TestSchedulerWrapper>().Scheduler;

        /// <summary>
        /// A single instance serves all four scheduler interfaces and its own concrete type, so
        /// services and the TestScheduler property share one clock. The caller's onBeforeBuild runs
        /// after this registration, so it can add to it or replace it.
        /// </summary>
        public AutoMockingReactiveTestsBase(Action<ContainerBuilder> onBeforeBuild = null)
            : base(builder =>
            {
                builder.RegisterInstance(new TestSchedulerWrapper())
                    .As<IDefaultScheduler>()
                    .As<IImmediateScheduler>()
                    .As<IMainThreadDispatcherScheduler>()
                    .As<IUnsafeMainThreadDispatcherScheduler>()
                    .As<TestSchedulerWrapper>()
                    .SingleInstance();
                onBeforeBuild?.Invoke(builder);
            })
        {
        }
    }

    /// <summary>
    /// Each Schedule overload forwards unchanged, so queued work runs only when the test advances
    /// Scheduler.
    /// </summary>
    public class TestSchedulerWrapper : IImmediateScheduler, IDefaultScheduler, IMainThreadDispatcherScheduler, IUnsafeMainThreadDispatcherScheduler
    {
        public TestScheduler Scheduler { get; } = new TestScheduler();

        public DateTimeOffset Now => Scheduler.Now;

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Scheduler.Schedule(state, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Scheduler.Schedule(state, dueTime, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Scheduler.Schedule(state, dueTime, action);
        }
    }
}
