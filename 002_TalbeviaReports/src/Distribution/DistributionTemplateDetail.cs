/*
 * Describes one distribution row of the template: output format, file name, selected tabs, folder,
 * email fields, password and attachments. Each property is bound to a template column by its
 * attribute.
 */
using Talbevia.Reports.CommandExecution.DeclarativeExecution;

namespace Talbevia.Reports.Distribution
{
    public class DistributionTemplateDetail : TemplateRow
    {
        /// <summary>
        /// Only the five listed values are accepted as valid entries for this column.
        /// </summary>
        [TemplateField("DistributionFormat", Required = true, Width = 25, ValidationValues = new[] { "DistributionFormatExcel", "DistributionFormatExcelRemoveTalbevia", "DistributionFormatExcelRemoveAllFormulas", "DistributionFormatPDF", "DistributionFormatNone" })]
        public string Format { get; set; }

        [TemplateField("DistributionFileName", Required = true, Width = 15)]
        public string FileName { get; set; }

        [TemplateField("DistributionTabSelection", Required = true, Width = 15)]
        public string TabSelection { get; set; }

        [TemplateField("DistributionFolderPath", Required = false, Width = 20)]
        public string Path { get; set; }

        [TemplateField("DistributionEmailTo", Required = false, Width = 15)]
        public string EmailTo { get; set; }

        [TemplateField("DistributionEmailSubject", Required = false, Width = 15)]
        public string EmailSubject { get; set; }

        /// <summary>
        /// A value starting with "#" names a range; the email processing scope replaces it with
        /// that range published as HTML.
        /// </summary>
        [TemplateField("DistributionEmailBody", Required = false, Width = 20)]
        public string EmailBody { get; set; }

        [TemplateField("DistributionPassword", Required = false, Width = 20, Format = ";;;**"/* obfuscate value by default */, LabelTooltipLocalizedTextKey = "DistributionUnsafePasswordDisclaimer")] 
        public string Password { get; set; }

        [TemplateField("DistributionAttachments", Required = false, Width = 20)]
        public string EmailAttachments { get; set; }

        /// <summary>
        /// Has no template field, so it is never read from the sheet. The email processing scope
        /// fills it with the paths of the body's image files, joined by semicolons.
        /// </summary>
        public string HtmlBodyAttachments { get; set; }
    }
}
