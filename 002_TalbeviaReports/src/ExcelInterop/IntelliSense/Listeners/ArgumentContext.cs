/*
 * Turns the IntelliSense edit events into streams for the name, the raw text and the cleaned text
 * of the argument under the cursor, and keeps the latest value of each in the Current properties.
 * The raw text comes from cutting the edited formula at the edited argument's index, and the
 * cleaned value is built on top of it. Each property getter builds a new published chain, so
 * RefCount sharing covers only subscribers of the same returned instance.
 */
using ExcelDna.IntelliSense;
using System;
using System.Reactive.Linq;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.ResourceManagement;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
    public class ArgumentContext : ManagedDisposableBase, IArgumentContext
    {
        private readonly IIntelliSenseEvents _intelliSenseEvents;
        private readonly IGetArgumentValueFromFormula _getArgumentValueFromFormula;
        private readonly IDisposable _rawArgumentValueSubscription;
        private readonly IDisposable _argumentValueSubscription;
        private readonly IDisposable _argumentNameSubscription;

        public ArgumentContext(IIntelliSenseEvents intelliSenseEvents, IGetArgumentValueFromFormula argumentValueFromFormula)
        {
            _intelliSenseEvents = intelliSenseEvents;
            _getArgumentValueFromFormula = argumentValueFromFormula;

            // These subscriptions keep the Current properties updated for readers that need a
            // value without subscribing. Each property stays null until its stream first emits.
            _rawArgumentValueSubscription = RawArgumentValue.Subscribe(next => { CurrentRawArgumentValue = next; });
            _argumentValueSubscription = ArgumentValue.Subscribe(next => { CurrentArgumentValue = next; });
            _argumentNameSubscription = ArgumentName.Subscribe(next => { CurrentArgumentName = next; });
        }

        public IObservable<string> ArgumentName
        {
            get
            {
                return _intelliSenseEvents.EditedArgument
                    .Select(x => x?.Name.RemoveSquareBracketsIfNeeded())
                    .Publish()
                    .RefCount();
            }
        }

        public IObservable<string> ArgumentValue
        {
            get
            {
                // Trimming before DistinctUntilChanged drops edits that only change surrounding
                // spaces: raw "abc" followed by "abc " both give "abc", and the second one is not
                // passed on.
                return RawArgumentValue
                    .Select(x => x?.Trim().UnquoteIfNeeded())
                    .DistinctUntilChanged()
                    .Publish()
                    .RefCount();
            }
        }

        public IObservable<string> RawArgumentValue
        {
            get
            {
                // CombineLatest emits only once both the formula and the edited argument have
                // produced a value, then again whenever either changes. A null index reaches
                // GetArgumentValue, which returns null for it.
                return _intelliSenseEvents.EditedFormula.CombineLatest(
                    _intelliSenseEvents.EditedArgument.Select(x => x?.Index),
                    (formula, argumentIndex) => _getArgumentValueFromFormula.GetArgumentValue(formula, argumentIndex))
                    .Publish()
                    .RefCount();
            }
        }

        public string CurrentArgumentValue { get; private set; }
        public string CurrentRawArgumentValue { get; private set; }
        public string CurrentArgumentName { get; private set; }

        protected override void OnDispose()
        {
            _argumentNameSubscription.Dispose();
            _rawArgumentValueSubscription.Dispose();
            _argumentValueSubscription.Dispose();
        }
    }
}
