/*
 * Disposable scope that records an HttpStatusCode value and offers a Complete call.
 */
using System;
using System.Net;

namespace Talbevia.Reports.ExcelInterop.Analytics;

public interface IHttpRequestTrackingScope: IDisposable
{
    void IndicateStatusCode(HttpStatusCode httpStatusCode);

    void Complete();
}
