/*
 * Emits Excel's calculation-finished notifications only at a moment when no calculation is in
 * progress, and passes each notification at most once. The calculation-in-progress stream drives
 * the output, and each of its emissions is paired with the most recent Calculated event.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Talbevia.Reports.Util.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class SafeExcelCalculatedObservable : ISafeExcelCalculatedObservable
    {
        private readonly IIsCalculationInProgressObservable _isCalculationInProgressObservable;
        private readonly IExcelCalculatedObservable _excelCalculatedObservable;
        private readonly IDefaultScheduler _defaultScheduler;

        public SafeExcelCalculatedObservable(
            IIsCalculationInProgressObservable isCalculationInProgressObservable,
            IExcelCalculatedObservable excelCalculatedObservable,
            IDefaultScheduler defaultScheduler)
        {
            _isCalculationInProgressObservable = isCalculationInProgressObservable;
            _excelCalculatedObservable = excelCalculatedObservable;
            _defaultScheduler = defaultScheduler;
        }

        /// <summary>
        /// WithLatestFrom emits only when the in-progress stream emits after at least one
        /// Calculated event has arrived, and pairs where a calculation is in progress are dropped.
        /// Timestamp gives each Unit event a distinct value, so Distinct passes a given Calculated
        /// event once even if not-in-progress is reported twice before the next event. Without the
        /// timestamp every Unit would be equal and only the first event would ever pass.
        /// Publish().RefCount() shares one subscription among the subscribers of the returned
        /// sequence, though each read of the property builds a new chain.
        /// </summary>
        public IObservable<Unit> Calculated =>
            _isCalculationInProgressObservable
                .IsCalculationInProgress
                .WithLatestFrom(
                    _excelCalculatedObservable.Calculated.Timestamp(_defaultScheduler),
                    (isInProgress, calculatedEvent) => (isInProgress, calculatedEvent))
                .Where(pair => !pair.isInProgress)
                .Select(pair => pair.calculatedEvent)
                .Distinct()
                .Select(x => x.Value)
                .Publish()
                .RefCount();
    }
}
