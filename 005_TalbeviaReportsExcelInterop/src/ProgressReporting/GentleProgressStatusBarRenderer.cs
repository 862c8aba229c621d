/*
 * Shows gentle progress in the Excel status bar for as long as the object lives. The constructor
 * subscribes to a throttled progress stream. For each text handed to the async handler, it waits
 * for the macro context and then writes the text to Application.StatusBar, while handler errors go
 * to error telemetry. Disposing ends the subscription and the updates.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
    public class GentleProgressStatusBarRenderer : ManagedDisposableBase, IGentleProgressStatusBarRenderer
    {
        private readonly IDisposable _subscription;

        public GentleProgressStatusBarRenderer(
            IThrottledGentleProgressObservableFactory throttledGentleProgressObservableFactory,
            ISwitchToMacroContext switchToMacroContext,
            IGetExcelApplication getExcelApplication,
            IErrorTelemetry errorTelemetry
            )
        {
            _subscription = throttledGentleProgressObservableFactory.Create(Constants.StatusBarUpdateFrequency)
                .ProcessLatest(
                    // We need to switch to the macro context before accessing Excel.Application
                    async (text, token) =>
                    {
                        await switchToMacroContext.YieldAsync(SwitchToMacroContextVbaBehavior.WaitUntilVbaFinishes);
                        // A text whose token was cancelled during the wait is dropped instead of
                        // being written.
                        if (token.IsCancellationRequested) return;
                        getExcelApplication.Application.StatusBar = text;
                    },
                    exception => errorTelemetry.TrackErrorIfNeeded(exception)
            )
                .Subscribe();
        }

        protected override void OnDispose()
        {
            _subscription.Dispose();
        }
    }
}
