using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Talbevia.Reports.ExcelInterop.Concurrency;
using XlCalculationState = Microsoft.Office.Interop.Excel.XlCalculationState;

namespace Talbevia.Reports.ExcelInterop;

public class ExcelCalculationStateObservable : IExcelCalculationStateObservable
{
    public ExcelCalculationStateObservable(IGetExcelCalculationState getExcelCalculationState, IDefaultScheduler defaultScheduler, IUnsafeMainThreadDispatcherScheduler unsafeMainThreadDispatcherScheduler, IGetIsCurrentThreadMain getIsCurrentThreadMain)
    {
        CalculationState = Observable
            .Interval(Constants.ExcelCalculationStatePollingInterval, unsafeMainThreadDispatcherScheduler)
            .Select(_ =>
            {
                // Skips this tick instead of calling COM from a secondary thread.
                if (!getIsCurrentThreadMain.IsCurrentThreadMain)
                    return (XlCalculationState?) null; //  This will make sure no exception occurs on a secondary thread

                try
                {
                    return (XlCalculationState?) getExcelCalculationState.CalculationState;
                }
                catch
                {
                    return null;
                }
            })
            .Where(x => x.HasValue) //  This has been added because COMException might be thrown by the lambda above even if IsCurrentThreadMain returned true. In that case the file is being probably opened or some other operation is in progress.
            .Select(x => x.Value)
            .ObserveOn(defaultScheduler)
            .Publish()
            .RefCount();
    }

    public IObservable<XlCalculationState> CalculationState { get; }
}
