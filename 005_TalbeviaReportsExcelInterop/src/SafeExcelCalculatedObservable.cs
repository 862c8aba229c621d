/*
 * Turns Excel's raw calculated notifications into one shared stream that fires only when the
 * calculation-in-progress flag reports false and a new calculated event has arrived since the last
 * emission.
 */
using Talbevia.Reports.ExcelInterop.Concurrency;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Talbevia.Reports.ExcelInterop
{
	public class SafeExcelCalculatedObservable : ISafeExcelCalculatedObservable
	{
		private readonly IIsCalculationInProgressObservable _isCalculationInProgressObservable;
		private readonly IExcelCalculatedObservable _excelCalculatedObservable;
		private readonly IDefaultScheduler _defaultScheduler;

		public SafeExcelCalculatedObservable(IIsCalculationInProgressObservable isCalculationInProgressObservable, IExcelCalculatedObservable excelCalculatedObservable, IDefaultScheduler defaultScheduler, IRtdThrottleInterval rtdThrottleInterval)
		{
			_isCalculationInProgressObservable = isCalculationInProgressObservable;
			_excelCalculatedObservable = excelCalculatedObservable;
			_defaultScheduler = defaultScheduler;
			
			// Each false flag takes the latest timestamped calculated event. Distinct drops an
			// event whose timestamp was already passed on, Throttle waits for a quiet interval,
			// and RefCount shares one upstream subscription among all subscribers.
			Calculated = 
				_isCalculationInProgressObservable.IsCalculationInProgress
					.WithLatestFrom(
						_excelCalculatedObservable.Calculated.Timestamp(defaultScheduler), 
						(isInProgress, calculatedEvent) => (isInProgress, calculatedEvent))
					.Where(pair => !pair.isInProgress)
					.Select(pair => pair.calculatedEvent)
					.Distinct()
					.Select(x => x.Value)
					.Throttle(rtdThrottleInterval.ThrottleInterval, defaultScheduler)
					.Publish()
					.RefCount();
		}

		public IObservable<Unit> Calculated { get; }
	}
}
