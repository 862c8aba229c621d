namespace Talbevia.Reports
{
    /// <summary>
    /// One project forecast line to write back, keyed by project, revision, task, account group,
    /// cost code, inventory item and financial period.
    /// </summary>
    public class ProjectForecastLineWritebackDto : Talbevia.Reports.Writeback.IWritebackEntity
    {
        public string Project { get; set; }

        public string Revision { get; set; }

        public string Task { get; set; }

        public string AccountGroup { get; set; }

        public string CostCode { get; set; }

        public string InventoryItem { get; set; }

        public string FinancialPeriod { get; set; }

        public decimal? Quantity { get; set; }

        public decimal? Amount { get; set; }

        public decimal? RevisedQuantity { get; set; }

        public decimal? RevisedAmount { get; set; }

        public string Description { get; set; }
    }
}
