/*
 * Declares the header settings of a distribution template as three properties. Each property is
 * tied by attribute to a cell in column 1, rows 3 to 5.
 */
namespace Talbevia.Reports.Distribution
{
    public class DistributionTemplateHeader : TemplateRow
    {
        [TemplateField("DistributionOverwrite", Required = true, Row = 3, Column = 1)]
        public bool? Overwrite { get; set; }

        /// <summary>
        /// ValidationValues limits this string to one of the three listed delivery keys.
        /// </summary>
        [TemplateField("DistributionEmailSendingOptions", Required = true, Row = 4, Column = 1, ValidationValues = new[] { "DistributionDeliverySaveDraft", "DistributionDeliveryOpenDraft", "DistributionDeliverySendImmediately" })]
        public string EmailSendingOptions { get; set; }

        /// <summary>
        /// This is the only field not marked required, and its label carries a tooltip key.
        /// </summary>
        [TemplateField("RefreshPivotTables", Required = false, Row = 5, Column = 1, LabelTooltipLocalizedTextKey = "RefreshPivotTablesDistributionListHint")]
        public bool? ShouldRefreshPivotTables { get; set; }
    }
}
