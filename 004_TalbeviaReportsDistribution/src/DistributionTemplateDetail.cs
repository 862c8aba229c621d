/*
 * Describes one distribution row of a template. Each attributed property binds to a labelled
 * template field with a required flag and a column width, and some also carry a fixed list of
 * allowed values or a cell format. Every property starts as an empty string rather than null.
 */
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Distribution
{
    public class DistributionTemplateDetail : TemplateRow
    {
        [TemplateField("DistributionFormat", Required = true, Width = 25, ValidationValues = new[] { "DistributionFormatExcel", "DistributionFormatExcelRemoveTalbevia", "DistributionFormatExcelRemoveAllFormulas", "DistributionFormatPDF", "DistributionFormatNone" })]
        public string Format { get; set; } = string.Empty;

        [TemplateField("DistributionFileName", Required = true, Width = 15)]
        public string FileName { get; set; } = string.Empty;

        [TemplateField("DistributionTabSelection", Required = true, Width = 15)]
        public string TabSelection { get; set; } = string.Empty;

        [TemplateField("DistributionFolderPath", Required = false, Width = 20)]
        public string Path { get; set; } = string.Empty;

        [TemplateField("DistributionEmailTo", Required = false, Width = 15)]
        public string EmailTo { get; set; } = string.Empty;

        [TemplateField("DistributionEmailSubject", Required = false, Width = 15)]
        public string EmailSubject { get; set; } = string.Empty;

        [TemplateField("DistributionEmailBody", Required = false, Width = 20)]
        public string EmailBody { get; set; } = string.Empty;

        /// <summary>
        /// The ";;;**" format has empty number sections and a text section that fills the cell with
        /// asterisks, so the typed password is hidden on screen while the cell keeps its value.
        /// </summary>
        [TemplateField("DistributionPassword", Required = false, Width = 20, Format = ";;;**", LabelTooltipLocalizedTextKey = "DistributionUnsafePasswordDisclaimer")]
        public string Password { get; set; } = string.Empty;

        [TemplateField("DistributionAttachments", Required = false, Width = 20)]
        public string EmailAttachments { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the other properties, this one has no TemplateField attribute.
        /// </summary>
        public string HtmlBodyAttachments { get; set; } = string.Empty;
    }
}
