using Talbevia.Reports.Data;

namespace Talbevia.Reports.OData
{
    /// <summary>
    /// The connection's OData V4 metadata document, cached in its database.
    /// </summary>
    public interface IGetODataV4Metadata : IGetODataMetadataBase<ODataV4MetadataRecord>
    {
    }
}
