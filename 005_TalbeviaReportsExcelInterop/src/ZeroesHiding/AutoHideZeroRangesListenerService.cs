/*
 * On each notification from the calculated observable, runs the zero-range auto-hide processor
 * over the active workbook. It skips the work when background processing is turned off. Errors
 * from the handler go to error telemetry. Disposing the service ends the subscription.
 */
using System;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class AutoHideZeroRangesListenerService : ManagedDisposableBase, IAutoHideZeroRangesEventListener
    {
        
        /// <summary>
        /// Holds the subscription so OnDispose can end it.
        /// </summary>
        private readonly IDisposable _processLatestSubscription;

        public AutoHideZeroRangesListenerService(
            IGetActiveWorkbook getActiveWorkbook,
            IAddNamedReferenceToRange addNamedRange,
            IGetRangeUnion getRangeUnion,
            IHideZeroRanges hideZeroRanges,
            ISpecializeComException specializeComException,
            IFindName findNamedRangeOnWorksheet,
            IGetRangeDigest getRangeDigest,
            ISafeExcelCalculatedObservable safeExcelCalculatedObservable,
            ISwitchToMacroContext switchToMacroContext,
            IMainThreadAssert mainThreadAssert,
            IIsBackgroundProcessingEnabled isBackgroundProcessingEnabled,
            IErrorTelemetry errorTelemetry,
            IAutoHideZeroRangesProcessor autoHideZeroRangesProcessor
        )
        {
            _processLatestSubscription = safeExcelCalculatedObservable.Calculated
                .ProcessLatest(
                    async (_, token) =>
                    {
                        // The setting is read on every notification, so toggling it takes effect
                        // on the next calculation without resubscribing.
                        if (!isBackgroundProcessingEnabled.Value)
                        {
                            return;
                        }

                        // Forbid mode is passed for every calculation-triggered run, along with
                        // the token that ProcessLatest supplies to the handler.
                        await autoHideZeroRangesProcessor.ProcessAutoHideRangesInActiveWorkbookAsync(
                            HideZeroRangesSameRangeRepeatedProcessingMode.Forbid,
                            token
                        );
                    },
                    exception => errorTelemetry.TrackErrorIfNeeded(exception)
                )
                .Subscribe();
        }

        protected override void OnDispose()
        {
            // Ends the subscription, so calculations after disposal start no further processing.
            _processLatestSubscription.Dispose();
        }
    }
}
