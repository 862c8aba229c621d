/*
 * Describes a distribution template's header block: four labelled settings, each pinned to column
 * 1 on rows 3 through 6. The flags are nullable booleans, so an empty cell stays distinct from
 * false. The sending option is limited to three listed values.
 */
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Distribution
{
    public class DistributionTemplateHeader : TemplateRow
    {
        [TemplateField("DistributionOverwrite", Required = true, Row = 3, Column = 1)]
        public bool? Overwrite { get; set; }

        [TemplateField("DistributionEmailSendingOptions", Required = true, ValidationValues = new[] { "DistributionDeliverySaveDraft", "DistributionDeliveryOpenDraft", "DistributionDeliverySendImmediately" }, Row = 4, Column = 1)]
        public string EmailSendingOptions { get; set; }

        [TemplateField("RefreshWorkbook", Required = false, Row = 5, Column = 1)]
        public bool? ShouldRefreshWorkbook { get; set; }

        [TemplateField("RefreshPivotTables", Required = false, Row = 6, Column = 1, LabelTooltipLocalizedTextKey = "RefreshPivotTablesDistributionListHint")]
        public bool? ShouldRefreshPivotTables { get; set; }
    }
}
