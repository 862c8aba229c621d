using Talbevia.Reports.Data;

namespace Talbevia.Reports.OData
{
    /// <summary>
    /// The connection's OData V3 metadata document, cached in its database.
    /// </summary>
    public interface IGetODataV3Metadata : IGetODataMetadataBase<ODataV3MetadataRecord>
    {
    }
}
