/*
 * Counts the worksheet functions currently running and publishes each new count. OnFunctionStarted
 * and OnFunctionFinished change the count under one lock and push the result into a
 * BehaviorSubject that starts at 0. A subscriber therefore first receives the latest count and
 * then every change, delivered on the default scheduler. For example, two starts and one finish
 * publish 1, 2, 1.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Functions;

namespace Talbevia.Reports.Functions.Tracking
{
    public class ActiveFunctionsCountObservable : ManagedDisposableBase, IActiveFunctionsCountObservable, IFunctionStartedEventSource, IFunctionFinishedEventSource
    {
        private readonly BehaviorSubject<int> _activeFunctionsCountSubject = new BehaviorSubject<int>(0);
        private readonly IDefaultScheduler _defaultScheduler;
        private readonly object _countGate = new object();
        private int _activeFunctionsCount;

        public ActiveFunctionsCountObservable(IDefaultScheduler defaultScheduler)
        {
            _defaultScheduler = defaultScheduler;
        }

        public IObservable<int> ActiveFunctionsCount => _activeFunctionsCountSubject.ObserveOn(_defaultScheduler);
        /// <summary>
        /// Read without the lock, so it gives the latest value written, which may already be stale
        /// when used.
        /// </summary>
        public int CurrentActiveFunctionsCount => _activeFunctionsCount;

        public void OnFunctionFinished()
        {
            lock (_countGate)
            {
                var count = Interlocked.Decrement(ref _activeFunctionsCount);
                // The change and its publication happen together, so values are published in order.
                _activeFunctionsCountSubject.OnNext(count);
            }
        }

        public void OnFunctionStarted()
        {
            lock (_countGate)
            {
                var count = Interlocked.Increment(ref _activeFunctionsCount);
                _activeFunctionsCountSubject.OnNext(count);
            }
        }

        protected override void OnDispose()
        {
            _activeFunctionsCountSubject.Dispose();
        }
    }
}
