/*
 * Marks a span in which VBA-called code runs. Creating the scope sets the static IsVba flag,
 * resets the static error bag and opens a scope that disables background operations. Disposing
 * closes that scope, clears the flag and throws if any error was recorded. Run executes an async
 * worker to completion on the calling thread by pumping a private single-threaded synchronization
 * context. Continuations after awaits therefore come back to that thread rather than the thread
 * pool.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
    public class VbaExecutionScope: ManagedDisposableBase, IVbaExecutionScope
    {
        private readonly IDisableBackgroundOperationsScope _disableBackgroundOperationsScope;

        /// <summary>
        /// Runs some code, whilst disabling background scanning operations.
        /// </summary>
        /// <param name="disableBackgroundOperationsScopeFactory">A background operation scope factory.</param>
        public VbaExecutionScope(
            Func<IDisableBackgroundOperationsScope> disableBackgroundOperationsScopeFactory)
        {
            IsVba = true;
            // Errors is static and publicly settable, so this replaces any bag left by an earlier
            // scope.
            Errors = new ConcurrentBag<string>();

            _disableBackgroundOperationsScope = disableBackgroundOperationsScopeFactory();
        }

        protected override void OnDispose()
        {
            _disableBackgroundOperationsScope.Dispose();
            IsVba = false;

            if (Errors?.Count > 0)
            {
                // ConcurrentBag has no defined order, so when several errors exist, which one is
                // reported is unspecified.
                throw new VbaExecutionScopeException(Errors.First());
            }
        }

        public static bool IsVba { get; private set; }
        public static ConcurrentBag<string> Errors { get; set; }

        /// <summary>
        /// A VBA-friendly scope which mimics that Excel does not allow UI thread work to happen while another VBA method executes.
        /// </summary>
        public void Run(Func<Task> worker)
        {
            if (worker == null)
            {
                throw new ArgumentNullException(nameof(worker));
            }

            var previousContext = SynchronizationContext.Current;
            try
            {
                var syncCtx = new SingleThreadedSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(syncCtx);

                var task = worker() ?? throw new InvalidOperationException("No task provided.");

                // Complete runs on a pool thread once the task ends, letting the pump loop drain
                // the queue and exit. Without it, RunOnCurrentThread would block forever.
                task.ContinueWith(_ => syncCtx.Complete(), TaskScheduler.Default);

                syncCtx.RunOnCurrentThread();

                // The task has finished by now. GetResult rethrows its exception directly rather
                // than wrapped in an AggregateException.
                task.GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        private sealed class SingleThreadedSynchronizationContext: SynchronizationContext, IDisposable
        {
            private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> _mQueue =
                new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                if (d == null)
                {
                    throw new ArgumentNullException(nameof(d));
                }
                _mQueue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                throw new NotSupportedException("Synchronously sending is not supported.");
            }

            public void RunOnCurrentThread()
            {
                // GetConsumingEnumerable blocks while the queue is empty. It ends only after
                // CompleteAdding has been called and the remaining items have run.
                foreach (var workItem in _mQueue.GetConsumingEnumerable())
                {
                    workItem.Key(workItem.Value);
                }
            }

            public void Complete()
            {
                _mQueue.CompleteAdding();
            }

            public void Dispose()
            {
                _mQueue.Dispose();
            }
        }
    }
}
