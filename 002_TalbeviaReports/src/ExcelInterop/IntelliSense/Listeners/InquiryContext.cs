/*
 * Emits the argument value as the inquiry name, but only while the edited function's name starts
 * with "GI" and the edited argument carries the resource name FunctionArgumentGIName.
 * CombineLatest waits until all three inputs have emitted. CurrentInquiryName starts as an empty
 * string and keeps its last value while the filter drops updates.
 */
using System;
using System.Reactive.Linq;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
    public class InquiryContext : ManagedDisposableBase, IInquiryContext
    {
        private readonly IDisposable _subscription;

        public IObservable<string> InquiryName { get; }
        public string CurrentInquiryName { get; private set; } = string.Empty;

        public InquiryContext(IFunctionContext functionContext, IArgumentContext argumentContext)
        {
            // InquiryName is built once here and published with RefCount, so this instance's
            // subscription and any outside subscribers share one chain. A null function name fails
            // the filter through ?? false.
            InquiryName = functionContext.FunctionName.CombineLatest(
                argumentContext.ArgumentName,
                argumentContext.ArgumentValue,
                (functionName, argumentName, valuePrefix) => (functionName, argumentName, valuePrefix))
                .Where(triplet =>
                    (triplet.functionName?.StartsWith("GI") ?? false) &&
                    triplet.argumentName == Properties.Resources.FunctionArgumentGIName)
                .Select(triplet => triplet.valuePrefix)
                .Publish()
                .RefCount();

            _subscription = InquiryName.Subscribe(next => { CurrentInquiryName = next; });
        }

        protected override void OnDispose()
        {
            _subscription.Dispose();
        }
    }
}
