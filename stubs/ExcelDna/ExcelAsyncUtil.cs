// Stand-in for Excel-DNA's ExcelAsyncUtil, written from the add-in's calls.
using System;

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
    }
}
