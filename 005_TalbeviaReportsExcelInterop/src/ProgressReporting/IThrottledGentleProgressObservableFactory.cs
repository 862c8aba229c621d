/*
 * Creates a stream of gentle-progress strings throttled to the given TimeSpan frequency.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.ProgressReporting;

public interface IThrottledGentleProgressObservableFactory
{
    IObservable<string> Create(TimeSpan frequency);
}
