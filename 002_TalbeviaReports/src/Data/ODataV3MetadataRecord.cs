namespace Talbevia.Reports.Data
{
#region

using SQLite;

#endregion

/// <summary>
/// The OData V3 metadata document last fetched for the connection, kept as the table's only row.
/// </summary>
public class ODataV3MetadataRecord : IStringRecord
{
    [PrimaryKey]
    public int ID { get; set; }

    public string Value { get; set; }
}
}
