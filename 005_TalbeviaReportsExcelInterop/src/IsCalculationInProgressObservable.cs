using System;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Functions;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Reports whether Excel is calculating or any custom function is still active, smoothing short
    /// gaps between the two signals.
    /// </summary>
    public class IsCalculationInProgressObservable : ManagedDisposableBase, IIsCalculationInProgressObservable
    {
        private readonly IDisposable _subscription;
        private readonly IActiveFunctionsCountObservable _activeFunctionsCountObservable;

        public bool CurrentIsCalculationInProgress
        {
            get
            {
                // The live function count is checked too, so a running function counts as in
                // progress even before the next calculation state change arrives.
                return _activeFunctionsCountObservable.CurrentActiveFunctionsCount > 0
                    || _latestIsCalculationInProgress;
            }
        }

        public IObservable<bool> IsCalculationInProgress { get; }

        /// <summary>
        /// Until the first full window has been emitted, callers read true.
        /// </summary>
        private bool _latestIsCalculationInProgress = true; // Start with true to have a good indication behavior right at the application start.

        public IsCalculationInProgressObservable(
            IExcelCalculationStateObservable excelCalculationStateObservable,
            IActiveFunctionsCountObservable activeFunctionsCountObservable)
        {
            _activeFunctionsCountObservable = activeFunctionsCountObservable;
            // Each calculation state change is paired with the function count read at that moment,
            // because the count alone cannot tell a paused run from a finished one.
            IsCalculationInProgress = excelCalculationStateObservable.CalculationState
                .Select(x => new
                {
                    State = x,
                    Count = activeFunctionsCountObservable.CurrentActiveFunctionsCount
                })
                /* We need a big enough window size so that all of the observed transitions can
                 * get buffered in it.
                 *
                 * Consider this: currently calculating, waiting on user to convert, then executing,
                 * then quietly calculating one more time, then finally done. We need 5 elements in the window.
                 *
                 * We only observe two things: the Excel calculation state, and the DSL functions invocation
                 * counter. As the DSL functions invocation counter can only be either 0 (not evaluating),
                 * or >0 (evaluating), it by itself might only be able to tell us whether or not the functions are
                 * quiet, but not which state they are in (waiting on user conversion, or quietly succesful).
                 *
                 * Instead, we also observe the Excel calculation state, which exactly can tell us where we are.
                 * The first observed element would then be: least one calculation without errors.
                 * The second element would be: waiting on user to handle validation errors, and convert.
                 * I.e. the calculation state is calculating, and the DSL functions are in control flow break.
                 * The third element would be: calculation state still same, but the DSL functions are now executing.
                 * The fourth element would be: now the calculation state changes to "done", but the
                 * DSL functions are still running. It's tricky why this is the case, but "nevertheless" the observed fact.
                 * Finally, the fifth element would be: also the DSL functions are done.
                 */
                .Buffer(count: 5 /* Megic numbers used in comments. */, skip: 1)
                .Select(window => window.Any(x => x.State == XlCalculationState.xlCalculating || x.Count > 0))
                .Publish() // Prevent double-execution of the side-effect below.
                .RefCount();
            // Keeps the latest result for the synchronous property; because the stream is shared,
            // the window logic runs once for this and all other subscribers together.
            _subscription = IsCalculationInProgress.Subscribe(isCalculationInProgress => _latestIsCalculationInProgress = isCalculationInProgress);
        }

        /// <summary>
        /// Ends the internal subscription; with the reference-counted stream, the source
        /// subscription ends once no other subscribers remain.
        /// </summary>
        protected override void OnDispose() => _subscription.Dispose();
    }
}
