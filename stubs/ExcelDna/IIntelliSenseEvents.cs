// Stand-in for Excel-DNA IntelliSense's IIntelliSenseEvents, written from the add-in's calls.
using System;

namespace ExcelDna.IntelliSense
{
    /// <summary>
    /// What IntelliSense reports about the formula being edited, and the hooks an add-in uses to
    /// add to argument tooltips. Each stream gives its current value on subscription (null when
    /// nothing is being edited) and then each change.
    /// </summary>
    public interface IIntelliSenseEvents
    {
        /// <summary>The name of the function whose arguments are being edited.</summary>
        IObservable<string> FunctionName { get; }

        /// <summary>The formula text being edited.</summary>
        IObservable<string> EditedFormula { get; }

        /// <summary>The argument being edited: its name and zero-based position.</summary>
        IObservable<(string Name, int Index)?> EditedArgument { get; }

        /// <summary>Raised while an argument's tooltip is built.</summary>
        event EventHandler<CollectingArgumentDescriptionEventArgs> OnCollectingAdditionalArgumentDescription;

        /// <summary>Tells IntelliSense that new data is there, so the tooltip is built again.</summary>
        void Invalidate();
    }
}
