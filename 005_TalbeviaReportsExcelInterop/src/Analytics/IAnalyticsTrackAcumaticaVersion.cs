/*
 * Declares one method that takes a System.Version and returns nothing.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Analytics;

public interface IAnalyticsTrackAcumaticaVersion
{
    void Track(Version version);
}
