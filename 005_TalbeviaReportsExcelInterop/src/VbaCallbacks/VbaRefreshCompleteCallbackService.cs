/*
 * Keeps the set of VBA macros to run after a refresh has fully calculated, and runs them each time
 * the refresh-complete observable emits while background processing is enabled. Callers register
 * by adding to the exposed HashSet, and the same set is passed to the invoker, which reports
 * failures per macro. Failures escaping the handler go to error telemetry. Disposing ends the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop.VbaCallbacks
{
    public class VbaRefreshCompleteCallbackService : ManagedDisposableBase, IRegisterVbaRefreshCompleteCallback,
        INotifyVbaRefreshComplete
    {
        private readonly IDisposable _processLatestSubscription;
        private readonly IInvokeVbaCallbacks _invokeVbaCallbacks;
        private readonly HashSet<VbaCallback> _callbacks = new HashSet<VbaCallback>();

        public VbaRefreshCompleteCallbackService(
            IIsBackgroundProcessingEnabled isBackgroundProcessingEnabled,
            IFullyCalculatedAfterRefreshObservable fullyCalculatedAfterRefreshObservable,
            IErrorTelemetry errorTelemetry,
            IInvokeVbaCallbacks invokeVbaCallbacks
        )
        {
            _processLatestSubscription = fullyCalculatedAfterRefreshObservable.FullyCalculatedAfterRefresh
                .ProcessLatest(async (_, token) =>
                    {
                        // The flag is read on each emission, so switching it off skips later runs
                        // without resubscribing.
                        if (!isBackgroundProcessingEnabled.Value) return;
                        await InvokeCallbacks(token);
                    },
                    exception => { errorTelemetry.TrackErrorIfNeeded(exception); }
                )
                .Subscribe();
            _invokeVbaCallbacks = invokeVbaCallbacks;
        }

        /// <summary>
        /// Returns the live set, not a copy. Adding an equal callback twice leaves one entry, so
        /// that macro runs once per refresh.
        /// </summary>
        public HashSet<VbaCallback> OnRefreshCompleteCallbacks => _callbacks;

        public Task InvokeCallbacks(CancellationToken cancellationToken)
        {
            return _invokeVbaCallbacks.InvokeAsync(_callbacks, cancellationToken);
        }

        protected override void OnDispose()
        {
            _processLatestSubscription.Dispose();
        }
    }
}
