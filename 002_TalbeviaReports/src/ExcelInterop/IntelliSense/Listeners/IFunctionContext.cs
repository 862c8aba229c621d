/*
 * Function name, available as a current value and as an observable.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
public interface IFunctionContext
{
string CurrentFunctionName { get; }
IObservable< string > FunctionName { get; }
}
}
