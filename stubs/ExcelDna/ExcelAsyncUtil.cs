// Stand-in for Excel-DNA's ExcelAsyncUtil, written from the add-in's calls.
using System;

namespace ExcelDna.Integration
{
    /// <summary>
    /// Work the add-in hands to Excel to run as a macro. The stand-in has no Excel message loop,
    /// so the work runs straight away on the calling thread.
    /// </summary>
    public static class ExcelAsyncUtil
    {
        /// <summary>Runs the action; an exception from it reaches the caller.</summary>
        public static void QueueAsMacro(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));

            action();
        }
    }
}
