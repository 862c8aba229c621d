/*
 * Tracks the current argument's name, value and raw value, each available both as an observable
 * stream and as a current snapshot.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
public interface IArgumentContext
{
IObservable< string > ArgumentName { get; }
IObservable< string > ArgumentValue { get; }
IObservable< string > RawArgumentValue { get; }
string CurrentArgumentName { get; }
string CurrentArgumentValue { get; }
string CurrentRawArgumentValue { get; }
}
}
