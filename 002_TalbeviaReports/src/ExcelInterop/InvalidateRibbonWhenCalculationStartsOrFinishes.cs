using System;
using System.Reactive.Linq;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class InvalidateRibbonWhenCalculationStartsOrFinishes : ManagedDisposableBase, IInvalidateRibbonWhenCalculationStartsOrFinishes
    {
        private readonly IDisposable _subscription;

        public InvalidateRibbonWhenCalculationStartsOrFinishes(
            IIsCalculationInProgressObservable isCalculationInProgressObservable,
            IMainThreadDispatcherScheduler mainThreadDispatcherScheduler,
            IInvalidateRibbon invalidateRibbon)
        {
            // Only a change of the state invalidates the ribbon, and the ribbon is touched on the
            // main thread only.
            _subscription = isCalculationInProgressObservable.IsCalculationInProgress
                .DistinctUntilChanged()
                .ObserveOn(mainThreadDispatcherScheduler)
                .Subscribe(_ => invalidateRibbon.InvalidateRibbon());
        }

        protected override void OnDispose()
        {
            _subscription.Dispose();
        }
    }
}
