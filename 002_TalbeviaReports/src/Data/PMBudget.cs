/*
 * Row type for project budget lines tagged with module PM. A row is identified by a five-column
 * unique index over project, task, cost code, account group and inventory item, not by a primary
 * key. Each line carries original, revised, change-order, committed and completion figures, mostly
 * as an amount, a Cury amount and a quantity. Clone copies a row, and GetHashCode hashes only the
 * five key columns.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-PMBudget", Module = "PM" )]
[Cache]
internal class PMBudget : IEntityWithLastModifiedDateTime, ICloneable
{
    /// <summary>
    /// The five Indexed attributes share the name PMBudget_UK, so they form one composite unique
    /// index ordered ProjectID, TaskID, CostCodeID, AccountGroupID, InventoryID. A row repeating
    /// all five values is rejected, and rows that differ in any one of them are allowed.
    /// </summary>
    [Indexed( Name = "PMBudget_UK", Unique = true, Order = 1 )]
    public int ProjectID { get; set; }

    /// <summary>
    /// The key parts are non-nullable ints, so an unset part is stored as 0 and still takes part in
    /// the uniqueness check.
    /// </summary>
    [Indexed( Name = "PMBudget_UK", Unique = true, Order = 2 )]
    public int TaskID { get; set; }

    [Indexed( Name = "PMBudget_UK", Unique = true, Order = 3 )]
    public int CostCodeID { get; set; }

    [Indexed( Name = "PMBudget_UK", Unique = true, Order = 4 )]
    public int AccountGroupID { get; set; }

    [Indexed( Name = "PMBudget_UK", Unique = true, Order = 5 )]
    public int InventoryID { get; set; }

    public string Description { get; set; }
    /// <summary>
    /// Amount and CuryAmount are stored independently, and nothing here derives one from the other.
    /// </summary>
    public decimal Amount { get; set; }
    public decimal CuryAmount { get; set; }
    public decimal Qty { get; set; }
    public string Uom { get; set; }

    public decimal RevisedAmount { get; set; }
    public decimal CuryRevisedAmount { get; set; }
    public decimal RevisedQty { get; set; }

    public decimal Rate { get; set; }
    public decimal AmountToInvoice { get; set; }
    public decimal CuryAmountToInvoice { get; set; }
    public decimal ChangeOrderAmount { get; set; }
    public decimal CuryChangeOrderAmount { get; set; }
    public decimal ChangeOrderQty { get; set; }

    public decimal CommittedAmount { get; set; }
    public decimal CuryCommittedAmount { get; set; }
    public decimal CommittedQty { get; set; }

    public decimal CommittedInvoicedAmount { get; set; }
    public decimal CuryCommittedInvoicedAmount { get; set; }
    public decimal CommittedInvoicedQty { get; set; }

    public decimal CommittedOpenAmount { get; set; }
    public decimal CuryCommittedOpenAmount { get; set; }
    public decimal CommittedOpenQty { get; set; }

    public decimal CommittedOrigAmount { get; set; }
    public decimal CuryCommittedOrigAmount { get; set; }
    public decimal CommittedOrigQty { get; set; }
    public decimal CommittedReceivedQty { get; set; }

    public decimal CostAtCompletion { get; set; }
    public decimal CuryCostAtCompletion { get; set; }
    public decimal CostToComplete { get; set; }
    public decimal CuryCostToComplete { get; set; }

    public DateTime LastModifiedDateTime { get; set; }

    /// <summary>
    /// Returns a new PMBudget with every property copied, key columns included, so the copy has the
    /// same identity under the unique index and the same hash. Strings such as Description and Uom
    /// are shared references, which has no effect because strings are immutable. Any property added
    /// to the class must also be added here, or the copy will hold that property's default.
    /// </summary>
    public object Clone()
    {
        return new PMBudget
               {
                   ProjectID                  = ProjectID,
                   TaskID                     = TaskID,
                   CostCodeID                 = CostCodeID,
                   AccountGroupID             = AccountGroupID,
                   InventoryID                = InventoryID,
                   Description                = Description,
                   Amount                     = Amount,
                   CuryAmount                 = CuryAmount,
                   Qty                        = Qty,
                   Uom                        = Uom,
                   RevisedAmount              = RevisedAmount,
                   CuryRevisedAmount          = CuryRevisedAmount,
                   RevisedQty                 = RevisedQty,
                   Rate                       = Rate,
                   AmountToInvoice            = AmountToInvoice,
                   CuryAmountToInvoice        = CuryAmountToInvoice,
                   ChangeOrderAmount          = ChangeOrderAmount,
                   CuryChangeOrderAmount      = CuryChangeOrderAmount,
                   ChangeOrderQty             = ChangeOrderQty,
                   CommittedAmount            = CommittedAmount,
                   CuryCommittedAmount        = CuryCommittedAmount,
                   CommittedQty               = CommittedQty,
                   CommittedInvoicedAmount    = CommittedInvoicedAmount,
                   CuryCommittedInvoicedAmount = CuryCommittedInvoicedAmount,
                   CommittedInvoicedQty       = CommittedInvoicedQty,
                   CommittedOpenAmount        = CommittedOpenAmount,
                   CuryCommittedOpenAmount    = CuryCommittedOpenAmount,
                   CommittedOpenQty           = CommittedOpenQty,
                   CommittedOrigAmount        = CommittedOrigAmount,
                   CuryCommittedOrigAmount    = CuryCommittedOrigAmount,
                   CommittedOrigQty           = CommittedOrigQty,
                   CommittedReceivedQty       = CommittedReceivedQty,
                   CostAtCompletion           = CostAtCompletion,
                   CuryCostAtCompletion       = CuryCostAtCompletion,
                   CostToComplete             = CostToComplete,
                   CuryCostToComplete         = CuryCostToComplete,
                   LastModifiedDateTime       = LastModifiedDateTime
               };
    }

    /// <summary>
    /// Hashes only the five unique-key columns, so rows with the same key but different figures
    /// hash alike. For example, two rows with ProjectID 1, TaskID 2, CostCodeID 3, AccountGroupID 4
    /// and InventoryID 5 collide whatever their amounts. HashCode.Combine is seeded per process, so
    /// the value must not be persisted.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine( ProjectID, TaskID, CostCodeID, AccountGroupID, InventoryID );
    }
}
}
