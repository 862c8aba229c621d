/*
 * Disposable scope that takes the rows loaded and the rows available as integers, plus a Complete
 * call.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Analytics;

public interface IErpDataRequestTrackingScope: IDisposable
{
    void IndicateTotalRowsLoaded(int totalRowsLoaded);

    void IndicateTotalRowsAvailable(int totalRowsAvailable);

    void Complete();
}
