/*
 * Marks a VBA execution period in process-wide static state and runs async work to completion on
 * the calling thread. The constructor sets IsVba, starts a fresh Errors bag and opens a safe
 * main-thread context scope. Disposal closes that scope, clears IsVba and then throws the first
 * recorded error, if any. Run installs a queue-backed synchronization context and pumps it until
 * the work's task finishes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Util.ResourceManagement;

namespace Talbevia.Reports.Util.Concurrency
{
    public class VbaExecutionScope : ManagedDisposableBase, IVbaExecutionScope
    {
        /// <summary>
        /// Static, so the flag and the error bag are shared by every scope and every reader in the
        /// process.
        /// </summary>
        public static bool IsVba { get; private set; }
        public static ConcurrentBag<string> Errors { get; set; }

        public VbaExecutionScope(Func<ISafeMainThreadContextScope> safeMainThreadContextScopeFactory)
        {
            IsVba = true;
            Errors = new ConcurrentBag<string>();
            _safeMainThreadContextScope = safeMainThreadContextScopeFactory();
        }

        protected override void OnDispose()
        {
            _safeMainThreadContextScope.Dispose();
            IsVba = false;
            // The scope and the flag are reset before throwing, so a reported error does not leave
            // VBA mode on. ConcurrentBag has no order, so First yields some recorded error, not
            // necessarily the earliest.
            if (Errors?.Count > 0)
            {
                throw new Exception(Errors.First());
            }
        }

        /// <summary>
        /// Sets the synchronization context to a max-one-at-a-time message queue and runs the provided async func in such a way that synchronization context continuation operates on the same thread as the provided async func.
        /// See http://stackoverflow.com/questions/5097104/implications-of-task-factory-startnewtaskfactory-starttask-which-spawns-anoth
        /// </summary>
        public void Run(Func<Task> func)
        {
            if (func == null) throw new ArgumentNullException("func");

            // The previous context is restored in finally even when func throws synchronously or
            // returns null.
            var prevCtx = SynchronizationContext.Current;
            try
            {

                // Establish the new context
                var syncCtx = new SingleThreadedSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(syncCtx);

                // Invoke the function
                var t = func();
                if (t == null)
                    throw new InvalidOperationException("No task provided.");

                // Ensure the context completes when the function completes:
                t.ContinueWith(task => syncCtx.Complete(), TaskScheduler.Default);

                // Pump continuations and propagate any exceptions
                syncCtx.RunOnCurrentThread();
                // By this point the pump has ended because the task completed; GetResult rethrows
                // the task's own exception rather than an AggregateException.
                t.GetAwaiter().GetResult();
            }
            finally
            {
                // Reset the context
                SynchronizationContext.SetSynchronizationContext(prevCtx);
            }
        }

        private sealed class SingleThreadedSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                if (d == null) throw new ArgumentNullException("d");
                // Continuations from awaits inside func are queued here until RunOnCurrentThread
                // executes them.
                m_queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                throw new NotSupportedException("Synchronously sending is not supported.");
            }

            public void RunOnCurrentThread()
            {
                // Blocks while waiting for work, and returns only after Complete has been called
                // and the queue is drained.
                foreach (var workItem in m_queue.GetConsumingEnumerable())
                    workItem.Key(workItem.Value);
            }

            public void Complete() => m_queue.CompleteAdding();

            private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> m_queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
            private readonly Thread m_thread = Thread.CurrentThread;
        }

        private readonly ISafeMainThreadContextScope _safeMainThreadContextScope;
    }
}
