/*
 * Wraps an analytics operation scope named "HttpRequest" for a single HTTP request. The
 * constructor records the URI, the method, whether an authorization header is present, and the ERP
 * data request id when the async-local context holds one. Callers may then add a status code and
 * call Complete. Disposal disposes the inner scope.
 */
using System;
using System.Net;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.Analytics
{
    /// <inheritdoc cref="Talbevia.Reports.ExcelInterop.Analytics.IHttpRequestTrackingScope" />
    public class HttpRequestTrackingScope : ManagedDisposableBase, IHttpRequestTrackingScope
    {
        private readonly IAnalyticsOperationTrackingScope _operationTrackingScope;

        public HttpRequestTrackingScope(
            IErpDataRequestAsyncLocalContext erpDataRequestAsyncLocalContext,
            Func<string, IAnalyticsOperationTrackingScope> operationTrackingScopeFactory,
            HttpRequestInitInfo httpRequestInitInfo)
        {
            // The factory is called once, and this object owns the scope it returns, disposing it
            // in OnDispose.
            _operationTrackingScope = operationTrackingScopeFactory("HttpRequest");
            _operationTrackingScope.IndicateMetadata("FullUri", httpRequestInitInfo.FullUri);
            _operationTrackingScope.IndicateMetadata("Method", httpRequestInitInfo.Method);
            // Interpolation turns the flag into the text True or False.
            _operationTrackingScope.IndicateMetadata("HasAuthorizationHeader", $"{httpRequestInitInfo.HasAuthorizationHeader}");

            var erpDataRequestId = erpDataRequestAsyncLocalContext.RequestId;
            // The id is added only when set, so requests made outside an ERP data request carry no
            // such key.
            if (erpDataRequestId != null)
            {
                _operationTrackingScope.IndicateMetadata("ErpDataRequestId", erpDataRequestId);
            }
        }

        /// <inheritdoc />
        public void IndicateStatusCode(HttpStatusCode httpStatusCode)
        {
            // The int cast records the numeric code, for example 404 rather than NotFound.
            _operationTrackingScope.IndicateMetadata("StatusCode", $"{(int)httpStatusCode}");
        }

        /// <inheritdoc />
        public void Complete()
        {
            _operationTrackingScope.Complete();
        }

        /// <inheritdoc />
        protected override void OnDispose()
        {
            _operationTrackingScope.Dispose();
        }
    }
}
