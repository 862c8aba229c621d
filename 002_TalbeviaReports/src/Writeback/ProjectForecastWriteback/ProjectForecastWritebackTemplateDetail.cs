using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    /// <summary>
    /// One forecast line of the project and revision named in the header. The columns follow the
    /// arguments of the write-back function that the last column calls for the row.
    /// </summary>
    internal class ProjectForecastWritebackTemplateDetail : TemplateRow
    {
        [TemplateField("Task", Required = true, Width = 15)]
        public string Task { get; set; }

        [TemplateField("AccountGroup", Required = true, Width = 15)]
        public string AccountGroup { get; set; }

        [TemplateField("CostCode", Required = false, Width = 15)]
        public string CostCode { get; set; }

        [TemplateField("InventoryID", Required = false, Width = 15)]
        public string InventoryItem { get; set; }

        /// <summary>
        /// The text format "@" keeps the period as typed, so leading zeros are not dropped.
        /// </summary>
        [TemplateField("FinancialPeriod", Format = "@", Required = true, Width = 16)]
        public string FinancialPeriod { get; set; }

        /// <summary>
        /// Quantities and amounts share one accounting number format: negatives in parentheses,
        /// zero as a dash.
        /// </summary>
        [TemplateField("OriginalQuantity", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = false, Width = 17)]
        public decimal? Quantity { get; set; }

        [TemplateField("OriginalAmount", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = false, Width = 17)]
        public decimal? Amount { get; set; }

        [TemplateField("RevisedQuantity", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = false, Width = 17)]
        public decimal? RevisedQuantity { get; set; }

        [TemplateField("RevisedAmount", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = false, Width = 17)]
        public decimal? RevisedAmount { get; set; }

        [TemplateField("Description", Required = false, Width = 40)]
        public string Description { get; set; }

        /// <summary>
        /// Holds the write-back formula of the row, which the template writes once the columns
        /// exist; it shows the status of the line.
        /// </summary>
        [TemplateField("ProjectForecastWritebackLineStatusSuccess", Required = true, Width = 30)]
        public string Status { get; set; }
    }
}
