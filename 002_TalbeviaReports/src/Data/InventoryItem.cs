/*
 * Row type for inventory items tagged with module PM, keyed by InventoryID, with text Status, Type
 * and ItemClassCD stored as given.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-InventoryItems", Module = "PM" )]
[Cache]
public class InventoryItem : IEntityWithLastModifiedDateTime
{
    [PrimaryKey]
    public int InventoryID { get; set; }

    /// <summary>
    /// InventoryCD is unique regardless of letter case.
    /// </summary>
    [Collation( "NOCASE" )]
    [Indexed( Name = "InventoryItem_UK", Unique = true, Order = 1 )]
    public string InventoryCD { get; set; }

    public string Description { get; set; }
    public string Status { get; set; }
    public string Type { get; set; }
    public string ItemClassCD { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
