using System.Threading.Tasks;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Data;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.OData
{
    /// <summary>
    /// Reads the metadata document of the connection's OData v3 service and keeps it in the
    /// connection's cache database. While the connection is online the kept document is fetched
    /// again once it is older than the invalidation interval; offline the kept one is served.
    /// </summary>
    public class GetODataV3Metadata : ManagedDisposableBase, IGetODataV3Metadata
    {
        private readonly IConnectionDependentAsyncValue<string> _metadata;

        public GetODataV3Metadata(IAcumaticaConnection connection,
            IGetHttpResponseString getHttpResponseString,
            ISingleRecordValueCache<ODataV3MetadataRecord> metadataDatabaseCache,
            OnlineConnectionExpirableValueCache<string>.Factory expirableValueCacheFactory,
            ConnectionDependentAsyncValue<string>.Factory connectionDependentAsyncValueFactory)
        {
            _metadata = connectionDependentAsyncValueFactory(
                expirableValueCacheFactory(metadataDatabaseCache, Constants.OdataV3MetadataCacheInvalidationFrequency),
                () => getHttpResponseString.GetAsync(connection.ODataV3MetadataUri));
        }

        public Task<string> GetAsync() => _metadata.GetAsync();

        public Task ForceClearAsync() => _metadata.ForceClearAsync();

        protected override void OnDispose()
        {
            _metadata.Dispose();
        }
    }
}
