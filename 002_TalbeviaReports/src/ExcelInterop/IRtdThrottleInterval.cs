/*
 * Readable and writable TimeSpan that sets the RTD throttle interval.
 */
using System;

namespace Talbevia.Reports.ExcelInterop
{
public interface IRtdThrottleInterval
{
TimeSpan ThrottleInterval { get; set; }
}
}
