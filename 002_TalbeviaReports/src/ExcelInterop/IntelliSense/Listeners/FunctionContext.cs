/*
 * Mirrors the IntelliSense function-name stream and keeps its latest value in CurrentFunctionName
 * through a subscription that lasts until disposal.
 */
using ExcelDna.IntelliSense;
using System;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
    public class FunctionContext : ManagedDisposableBase, IFunctionContext
    {
        private readonly IIntelliSenseEvents _intelliSenseEvents;
        private readonly IDisposable _subscription;

        public FunctionContext(IIntelliSenseEvents intelliSenseEvents)
        {
            _intelliSenseEvents = intelliSenseEvents;
            _subscription = FunctionName.Subscribe(next => { CurrentFunctionName = next; });
        }

        /// <summary>
        /// Null until the function-name stream first emits, after which it holds the last name
        /// seen.
        /// </summary>
        public string CurrentFunctionName { get; private set; }

        public IObservable<string> FunctionName => _intelliSenseEvents.FunctionName;

        protected override void OnDispose()
        {
            _subscription.Dispose();
        }
    }
}
