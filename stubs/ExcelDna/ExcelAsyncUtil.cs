// Stand-in for Excel-DNA's ExcelAsyncUtil, written from the add-in's calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace ExcelDna.Integration
{
    /// <summary>
    /// Work the add-in hands to Excel to run as a macro: on the host's main thread when the host
    /// set a queue (<see cref="ExcelDnaHost.SetMacroQueue"/>), otherwise straight away on the
    /// calling thread.
    /// </summary>
    public static class ExcelAsyncUtil
    {
        /// <summary>
        /// Queues the action to the host's main thread, or, with no queue set, runs it; an
        /// exception from it then reaches the caller.
        /// </summary>
        public static void QueueAsMacro(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));

            var queue = ExcelDnaHost.MacroQueue;
            if (queue != null)
            {
                queue(action);
                return;
            }

            action();
        }

        private static readonly ConcurrentDictionary<string, (Task<object> Work, string Caller)> RunningWork = new ConcurrentDictionary<string, (Task<object>, string)>();

        /// <summary>The calls made by each cell being computed on this thread (innermost last).</summary>
        [ThreadStatic] private static Stack<HashSet<string>> _callsOfCellsInProgress;

        /// <summary>
        /// Runs an asynchronous worksheet function's work, a task, as Excel-DNA does: the task is
        /// started off the calling thread and no thread waits for it. With a host main thread
        /// (<see cref="ExcelDnaHost.SetMacroQueue"/>) the call gives #N/A while the task runs
        /// (<see cref="ExcelDnaHost.PendingAsyncCount"/> counts it) and the host calculates the
        /// cell again: the next call with the same function name and parameters gets the task's
        /// result. With none, the call waits for the result. An exception from the task reaches
        /// the caller.
        /// </summary>
        public static object RunTask<TResult>(string callerFunctionName, object callerParameters, Func<Task<TResult>> taskSource)
        {
            if (taskSource == null) throw new ArgumentNullException(nameof(taskSource));

            Func<Task<object>> start = () => Task.Run(async () => (object)await taskSource());
            if (ExcelDnaHost.MacroQueue == null)
            {
                return Result(start());
            }

            var key = callerFunctionName + "\u0001" + string.Join("\u0001",
                callerParameters is object[] parameters ? parameters : new[] { callerParameters });
            if (_callsOfCellsInProgress?.Count > 0)
            {
                _callsOfCellsInProgress.Peek().Add(key);
            }

            if (RunningWork.TryGetValue(key, out var running))
            {
                if (!running.Work.IsCompleted)
                {
                    return ExcelError.ExcelErrorNA;
                }

                RunningWork.TryRemove(key, out _);
                return Result(running.Work);
            }

            ExcelDnaHost.AsyncWorkStarted();
            RunningWork[key] = (start().ContinueWith(work =>
            {
                ExcelDnaHost.AsyncWorkFinished();
                return work;
            }, TaskScheduler.Default).Unwrap(), CallerKey(ExcelDnaHost.Caller));
            return ExcelError.ExcelErrorNA;
        }

        /// <summary>A cell's computation begins: the asynchronous calls its formula makes are noted.</summary>
        internal static void BeginCell() =>
            (_callsOfCellsInProgress ?? (_callsOfCellsInProgress = new Stack<HashSet<string>>())).Push(new HashSet<string>());

        /// <summary>
        /// A cell's computation ends: as Excel disconnects the RTD topics a formula no longer
        /// calls, a finished result the cell started and did not ask for this time is forgotten,
        /// so a later call starts the work again.
        /// </summary>
        internal static void EndCell(ExcelReference caller)
        {
            var called = _callsOfCellsInProgress.Pop();
            var callerKey = CallerKey(caller);
            foreach (var entry in RunningWork.Where(e => e.Value.Caller == callerKey && e.Value.Work.IsCompleted && !called.Contains(e.Key)).ToList())
            {
                ((ICollection<KeyValuePair<string, (Task<object>, string)>>)RunningWork).Remove(entry);
            }
        }

        private static string CallerKey(ExcelReference caller) =>
            caller == null ? null : $"{caller.SheetId}:{caller.RowFirst}:{caller.ColumnFirst}";

        internal static void ForgetRunningWork() => RunningWork.Clear();

        private static object Result(Task<object> work)
        {
            try
            {
                return work.GetAwaiter().GetResult();
            }
            catch (AggregateException ex) when (ex.InnerExceptions.Count == 1)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
