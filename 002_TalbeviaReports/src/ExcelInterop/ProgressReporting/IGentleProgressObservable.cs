/*
 * Observable stream of progress text strings.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting
{
public interface IGentleProgressObservable
{
IObservable< string > GentleProgress { get; }
}
}
