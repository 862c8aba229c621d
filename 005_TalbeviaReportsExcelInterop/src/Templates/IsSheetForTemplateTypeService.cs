/*
 * Identifies a worksheet as built from a given template type by reading its worksheet-scoped
 * TemplateName name. Any object that is not a Worksheet counts as no match.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Templates
{
    /// <inheritdoc />
    public class IsSheetForTemplateTypeService : IIsSheetForTemplateType
    {
        private readonly IFindName _findNamedRange;

        public const string TemplateNameRangeName = "TemplateName";
        public const string TemplateVersionRangeName = "TemplateVersion";

        public IsSheetForTemplateTypeService(
            IFindName findNamedRange)
        {
            _findNamedRange = findNamedRange;
        }

        /// <inheritdoc />
        public bool IsSheetForTemplateType(object sheet, string type)
        {
            if (sheet is Worksheet worksheet)
            {
                var templateNameRange = _findNamedRange.FindSingleWorksheetScoped(worksheet, TemplateNameRangeName);
                // The name's Value is its formula text. For type Invoice it must equal ="Invoice"
                // exactly, case included. A missing name gives null and so false.
                return templateNameRange?.Value == $"=\"{type}\"";
            }

            return false;
        }
    }
}
