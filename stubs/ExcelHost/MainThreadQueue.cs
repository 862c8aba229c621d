// Stand-in for Excel's main thread running queued macros (what ExcelAsyncUtil.QueueAsMacro hands over) when it is idle.
using System;
using System.Collections.Concurrent;

namespace ExcelHost
{
    /// <summary>
    /// Work queued for the host's main thread (the command loop): the host runs it between
    /// commands and while it waits for asynchronous results. An exception from the work is
    /// reported, as Excel-DNA reports one from a queued macro.
    /// </summary>
    public sealed class MainThreadQueue
    {
        private readonly HostApplication _application;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        internal MainThreadQueue(HostApplication application)
        {
            _application = application;
        }

        public int Count => _queue.Count;

        /// <summary>Queues the work; any thread.</summary>
        public void Post(Action work) => _queue.Add(work ?? throw new ArgumentNullException(nameof(work)));

        /// <summary>Runs the queued work, including what it queues, until none is left.</summary>
        public void RunPending()
        {
            while (_queue.TryTake(out var work))
            {
                Run(work);
            }
        }

        /// <summary>Runs one piece of work, waiting at most the timeout for one; false when none came.</summary>
        public bool RunOne(TimeSpan timeout)
        {
            if (!_queue.TryTake(out var work, timeout))
            {
                return false;
            }

            Run(work);
            return true;
        }

        private void Run(Action work)
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                _application.ReportError($"a queued macro failed: {ex.GetType().Name}: {ex.Message}");
            }
        }
    }
}
