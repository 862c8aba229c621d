using System.Threading.Tasks;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Data;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.Core.ResourceManagement;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.OData
{
    /// <summary>
    /// Reads the metadata document of the connection's generic inquiries over OData v4 (which the
    /// server must support) and keeps it in the connection's cache database, refreshing it in the
    /// background while the connection is online.
    /// </summary>
    public class GetODataV4Metadata : ManagedDisposableBase, IGetODataV4Metadata
    {
        private readonly IAcumaticaConnection _connection;
        private readonly IGetHttpResponseString _getHttpResponseString;
        private readonly IEnsureODataV4Supported _ensureODataV4Supported;
        private readonly IAutoRefreshingConnectionDependentAsyncValue<string> _metadata;

        public GetODataV4Metadata(IAcumaticaConnection connection,
            IGetHttpResponseString getHttpResponseString,
            IEnsureODataV4Supported ensureODataV4Supported,
            ISingleRecordValueCache<ODataV4MetadataRecord> metadataDatabaseCache,
            AutoRefreshingConnectionDependentAsyncValue<string>.Factory autoRefreshingAsyncValueFactory)
        {
            _connection = connection;
            _getHttpResponseString = getHttpResponseString;
            _ensureODataV4Supported = ensureODataV4Supported;
            _metadata = autoRefreshingAsyncValueFactory(new AutoRefreshingConnectionDependentAsyncValue<string>.Options(
                metadataDatabaseCache, FetchAsync, Constants.OdataV4MetadataBackgroundRefreshFrequency));
        }

        public Task<string> GetAsync() => _metadata.GetAsync();

        public Task ForceClearAsync() => _metadata.ForceClearAsync();

        private async Task<string> FetchAsync()
        {
            await _ensureODataV4Supported.EnsureSupportedAsync();

            return await _getHttpResponseString.GetAsync(_connection.ODataGiApiV4MetadataUri);
        }

        protected override void OnDispose()
        {
            _metadata.Dispose();
        }
    }
}
