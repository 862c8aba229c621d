/*
 * Wraps one analytics operation scope named ErpDataRequest around a single ERP data request.
 * Construction creates a fresh request id, stores it in the async-local context and records the
 * connection, query and module details as metadata. Callers may then add row counts and call
 * Complete. Disposing this scope disposes the wrapped operation scope.
 */
using System;
using Talbevia.Reports.Core.Analytics;
using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.ExcelInterop.Analytics
{
    public class ErpDataRequestTrackingScope: ManagedDisposableBase, IErpDataRequestTrackingScope
    {
        private readonly IAnalyticsOperationTrackingScope _operationTrackingScope;

        public ErpDataRequestTrackingScope(IErpDataRequestAsyncLocalContext erpDataRequestContext, Func<string, IAnalyticsOperationTrackingScope> operationTrackingScopeFactory, ErpRequestInfo info) {
            // Each scope gets a new GUID. Putting it in the context lets code later in the same
            // async flow tag its work with this request, and the same id is recorded below as
            // metadata.
            var erpDataRequestId = Guid.NewGuid().ToString();
            erpDataRequestContext.RequestId = erpDataRequestId;
            
            _operationTrackingScope = operationTrackingScopeFactory.Invoke("ErpDataRequest");
            IndicateMetadata("ConnectionType", "Acumatica");
            IndicateMetadata("EntityName", info.OdataEndpoint);
            IndicateMetadata("OdataEndpoint", info.OdataEndpoint);
            IndicateMetadata("OdataFilter", info.OdataFilter);
            IndicateMetadata("ConnectionUri", info.ConnectionUri);
            IndicateMetadata("ConnectionTenant", info.ConnectionTenant);
            IndicateMetadata("IsSso", $"{info.IsSso}");
            IndicateMetadata("ErpDataRequestId", erpDataRequestId);
            IndicateMetadata("TalbeviaModule", info.TalbeviaModule);

            // When no hash is given, the UsernameHash key is left out entirely rather than
            // recorded as null.
            if (info.UsernameHash != null) {
                IndicateMetadata("UsernameHash", info.UsernameHash);
            }
        }

        public void Complete() {
            _operationTrackingScope.Complete();
        }

        public void IndicateTotalRowsLoaded(int totalRowsLoaded) {
            IndicateMetadata("TotalRowsLoaded", $"{totalRowsLoaded}");
        }

        public void IndicateTotalRowsAvailable(int totalRowsAvailable) {
            // The available count is recorded under the key TotalRowsToLoad, which is the name
            // that consumers of the metadata will see.
            IndicateMetadata("TotalRowsToLoad", $"{totalRowsAvailable}");
        }

        protected override void OnDispose() {
            _operationTrackingScope.Dispose();
        }

        void IndicateMetadata(string key, string value) {
            _operationTrackingScope.IndicateMetadata(key, value);
        }

    }
}
