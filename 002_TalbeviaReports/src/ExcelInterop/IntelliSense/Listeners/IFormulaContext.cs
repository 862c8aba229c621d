/*
 * Observable stream of formula text strings for IntelliSense listeners.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
public interface IFormulaContext
{
IObservable< string > Formula { get; }
}
}
