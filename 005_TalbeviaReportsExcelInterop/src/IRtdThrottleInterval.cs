/*
 * Read-write TimeSpan throttle interval for RTD updates, which can be changed at run time.
 */
using System;

namespace Talbevia.Reports.ExcelInterop;

public interface IRtdThrottleInterval
{
    TimeSpan ThrottleInterval { get; set; }
}
