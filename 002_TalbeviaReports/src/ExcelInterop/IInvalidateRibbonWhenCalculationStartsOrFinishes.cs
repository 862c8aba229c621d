using System;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Keeps the ribbon in step with calculation: it is invalidated whenever a calculation starts
    /// or finishes, until disposed.
    /// </summary>
    public interface IInvalidateRibbonWhenCalculationStartsOrFinishes : IDisposable
    {
    }
}
