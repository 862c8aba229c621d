/*
 * Builds a gentle progress stream for display: non-empty texts are thinned by SampleFirst with the
 * given frequency on the default scheduler, while null or empty texts skip that delay.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    public class ThrottledGentleProgressObservableFactory : IThrottledGentleProgressObservableFactory
    {
        private readonly IGentleProgressObservable _gentleProgressObservable;
        private readonly IDefaultScheduler _defaultScheduler;

        public ThrottledGentleProgressObservableFactory(IGentleProgressObservable gentleProgressObservable, IDefaultScheduler defaultScheduler)
        {
            _gentleProgressObservable = gentleProgressObservable;
            _defaultScheduler = defaultScheduler;
        }

        public IObservable<string> Create(TimeSpan frequency)
        {
            var emptyImmediately = _gentleProgressObservable.GentleProgress.Where(x => string.IsNullOrEmpty(x));

            var throttledNonEmpty = _gentleProgressObservable.GentleProgress.Where(x => !string.IsNullOrEmpty(x)).SampleFirst(frequency, _defaultScheduler);

            // Merging puts the resets back among the sampled texts, and DistinctUntilChanged drops
            // any value equal to the one just emitted, so two resets in a row clear only once.
            return throttledNonEmpty.Merge(emptyImmediately).DistinctUntilChanged();
        }
    }
}
