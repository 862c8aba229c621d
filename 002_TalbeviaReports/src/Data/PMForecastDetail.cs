/*
 * Row type for project forecast detail lines tagged with module PM, identified by a seven-column
 * unique index rather than a primary key, with quantities and Cury amounts per line. Clone copies
 * a row, and GetHashCode hashes the key columns.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-PMForecastDetail",
                  EndpointPre2019R1 = "TalbeviaReportsPro-PMForecastDetailLegacy",
                  Module = "PM" )]
[Cache]
internal class PMForecastDetail
    : IEntityWithLastModifiedDateTime,
      ICloneable
{
    /// <summary>
    /// PMForecastDetail_UK spans ProjectID, RevisionID, TaskID, CostCodeID, AccountGroupID,
    /// InventoryID and FinPeriodID in that order. The two text key columns use SQLite's default
    /// case-sensitive comparison because no NOCASE collation is declared.
    /// </summary>
    [Indexed( Name = "PMForecastDetail_UK", Unique = true, Order = 1 )]
    public int ProjectID { get; set; }

    [Indexed( Name = "PMForecastDetail_UK", Unique = true, Order = 2 )]
    public string RevisionID { get; set; }

    [Indexed( Name = "PMForecastDetail_UK", Unique = true, Order = 3 )]
    public int TaskID { get; set; }

    [Indexed( Name = "PMForecastDetail_UK", Unique = true, Order = 4 )]
    public int CostCodeID { get; set; }

    [Indexed( Name = "PMForecastDetail_UK", Unique = true, Order = 5 )]
    public int AccountGroupID { get; set; }

    [Indexed( Name = "PMForecastDetail_UK", Unique = true, Order = 6 )]
    public int InventoryID { get; set; }

    [Indexed( Name = "PMForecastDetail_UK", Unique = true, Order = 7 )]
    public string FinPeriodID { get; set; }

    public string Description { get; set; }
    public decimal Qty { get; set; }
    public decimal RevisedQty { get; set; }
    public decimal CuryAmount { get; set; }
    public decimal CuryRevisedAmount { get; set; }

    public DateTime LastModifiedDateTime { get; set; }

    /// <summary>
    /// Combines the same seven key columns. The string parts hash ordinally, and HashCode.Combine
    /// accepts null for them.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine( ProjectID,
                                 RevisionID,
                                 TaskID,
                                 CostCodeID,
                                 AccountGroupID,
                                 InventoryID,
                                 FinPeriodID );
    }

    /// <summary>
    /// Copies every property into a new instance, so the clone has the same key and hash. A
    /// property added to the class must be added here too.
    /// </summary>
    public object Clone()
    {
        return new PMForecastDetail
               {
                   ProjectID           = ProjectID,
                   RevisionID          = RevisionID,
                   TaskID              = TaskID,
                   CostCodeID          = CostCodeID,
                   AccountGroupID      = AccountGroupID,
                   InventoryID         = InventoryID,
                   FinPeriodID         = FinPeriodID,
                   Description         = Description,
                   Qty                 = Qty,
                   RevisedQty          = RevisedQty,
                   CuryAmount          = CuryAmount,
                   CuryRevisedAmount   = CuryRevisedAmount,
                   LastModifiedDateTime = LastModifiedDateTime
               };
    }
}
}
