/*
 * Row type for project history amounts per financial period, tagged with module PM. A row is
 * identified by a seven-column unique index over branch, project, task, cost code, account group,
 * inventory item and period. It implements IEntityWithTimestamp with a text Timestamp instead of a
 * last-modified date.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-PMHistory",
                  EndpointPre2019R1 = "TalbeviaReportsPro-PMHistoryLegacy",
                  Module = "PM" )]
[Cache]
internal class PMHistory : IEntityWithTimestamp, ICloneable
{
    /// <summary>
    /// The unique index puts BranchID ahead of the project columns, so the same project line and
    /// period may appear once per branch.
    /// </summary>
    [Indexed( Name = "PMHistory_UK", Unique = true, Order = 1 )]
    public int BranchID { get; set; }

    [Indexed( Name = "PMHistory_UK", Unique = true, Order = 2 )]
    public int ProjectID { get; set; }

    [Indexed( Name = "PMHistory_UK", Unique = true, Order = 3 )]
    public int TaskID { get; set; }

    [Indexed( Name = "PMHistory_UK", Unique = true, Order = 4 )]
    public int CostCodeID { get; set; }

    [Indexed( Name = "PMHistory_UK", Unique = true, Order = 5 )]
    public int AccountGroupID { get; set; }

    [Indexed( Name = "PMHistory_UK", Unique = true, Order = 6 )]
    public int InventoryID { get; set; }

    [Indexed( Name = "PMHistory_UK", Unique = true, Order = 7 )]
    public string FinPeriodID { get; set; }

    public decimal FinPtdAmount { get; set; }
    public decimal FinPtdCuryAmount { get; set; }
    public decimal FinPtdQty { get; set; }

    public string Timestamp { get; set; }

    /// <summary>
    /// Copies all eleven properties, Timestamp included.
    /// </summary>
    public object Clone()
    {
        return new PMHistory
               {
                   BranchID       = BranchID,
                   ProjectID      = ProjectID,
                   TaskID         = TaskID,
                   CostCodeID     = CostCodeID,
                   AccountGroupID = AccountGroupID,
                   InventoryID    = InventoryID,
                   FinPeriodID    = FinPeriodID,
                   FinPtdAmount   = FinPtdAmount,
                   FinPtdCuryAmount = FinPtdCuryAmount,
                   FinPtdQty      = FinPtdQty,
                   Timestamp      = Timestamp
               };
    }

    /// <summary>
    /// Hashes only the seven key columns and leaves out the three FinPtd figures and Timestamp.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine( BranchID, ProjectID, TaskID, CostCodeID, AccountGroupID, InventoryID, FinPeriodID );
    }
}
}
