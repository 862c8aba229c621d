// Stand-in for Excel-DNA's ExcelAsyncUtil, written from the add-in's calls.
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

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

        /// <summary>
        /// Runs an asynchronous worksheet function's work off the calling thread, as Excel-DNA
        /// does. Excel shows #N/A until the work is done and then calculates the cell again, so the
        /// next call with the same function name and parameters gets the value; the stand-in has
        /// no such second calculation and waits for the value instead. An exception from the work
        /// reaches the caller.
        /// </summary>
        public static object Run(string callerFunctionName, object callerParameters, ExcelFunc function)
        {
            if (function == null) throw new ArgumentNullException(nameof(function));

            try
            {
                return Task.Run(() => function()).GetAwaiter().GetResult();
            }
            catch (AggregateException ex) when (ex.InnerExceptions.Count == 1)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
