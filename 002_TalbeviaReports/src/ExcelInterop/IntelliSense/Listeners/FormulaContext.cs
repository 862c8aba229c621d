/*
 * Exposes the edited-formula stream from the IntelliSense events unchanged; it holds no state and
 * no subscription, so it needs no disposal.
 */
using ExcelDna.IntelliSense;
using System;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
    public class FormulaContext : IFormulaContext
    {
        private readonly IIntelliSenseEvents _intelliSenseEvents;

        public FormulaContext(IIntelliSenseEvents intelliSenseEvents)
        {
            _intelliSenseEvents = intelliSenseEvents;
        }

        public IObservable<string> Formula => _intelliSenseEvents.EditedFormula;
    }
}
