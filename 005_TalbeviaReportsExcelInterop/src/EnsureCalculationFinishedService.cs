using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop;

public class EnsureCalculationFinishedService : IEnsureCalculationFinished
{
    private readonly IIsCalculationInProgressObservable _isCalculationInProgressObservable;
    private readonly IIsVbaExecutionContext _isVbaExecutionContext;
    private readonly ISwitchToMacroContext _switchToMacroContext;
    private readonly IRefreshRtdAndGiveFunctionsChanceToReturnValueService _refreshRtdService;
    private readonly ISwitchToBackgroundThread _switchToBackgroundThread;

    public EnsureCalculationFinishedService(IIsCalculationInProgressObservable isCalculationInProgressObservable, IIsVbaExecutionContext isVbaExecutionContext, ISwitchToMacroContext switchToMacroContext, IRefreshRtdAndGiveFunctionsChanceToReturnValueService refreshRtdService, ISwitchToBackgroundThread switchToBackgroundThread)
    {
        _isCalculationInProgressObservable = isCalculationInProgressObservable;
        _isVbaExecutionContext = isVbaExecutionContext;
        _switchToMacroContext = switchToMacroContext;
        _refreshRtdService = refreshRtdService;
        _switchToBackgroundThread = switchToBackgroundThread;
    }

    /// <summary>
    /// Returns once Excel reports no calculation in progress. With Refresh it also refreshes RTD
    /// once, after a pass where the state no longer reads in progress. Cancellation throws
    /// OperationCanceledException.
    /// </summary>
    public async Task EnsureAsync(RtdRefreshBehavior rtdRefreshBehavior, CancellationToken cancellationToken)
    {
        //  If we are currently executing VBA code, then the VBA code must be waiting for a result of a function and certainly won't start a calculation while we're waiting. Due to that, we can return
        //  immediately and avoid a deadlock when calculation is already in progress.
        if (_isVbaExecutionContext.IsVbaOriginatedTalbeviaCodeRunningSomewhere)
            return;
            
        // Checked only after the VBA early return, so a cancelled token is ignored in that
        // context.
        cancellationToken.ThrowIfCancellationRequested();

        do
        {
            // The wait below should not hold Excel's main thread, since that thread has to run the
            // calculation being awaited.
            await _switchToBackgroundThread.SwitchAsync();

            // Completes on the first false value. If a value is already available this can return
            // at once.
            await _isCalculationInProgressObservable
                .IsCalculationInProgress
                .Where(isInProgress => !isInProgress)
                .NextAsync(cancellationToken);

            // Without refresh, one non-calculating value is enough and the loop never repeats.
            if (rtdRefreshBehavior != RtdRefreshBehavior.Refresh)
                return;

            cancellationToken.ThrowIfCancellationRequested();

            //  At this point RTD calculation could have started and we can't refresh RTD during calculation so we need to yield control back to VBA and wait until it finishes
            await _switchToMacroContext.YieldAsync();
        } while (_isCalculationInProgressObservable.CurrentIsCalculationInProgress);

        await _refreshRtdService.RefreshAsync(cancellationToken); // Not ordering inside because of performance, we want to refresh RTD at least once
        //  Don't refresh inside the loop because we don't want to refresh many times in a row when we're awaiting excel calculation and then RTD functions
        //  If more RTD functions in the meantime started calculation, then inside the loop we're going to await the calculation and to refresh RTD afterwards anyway
    }
}
