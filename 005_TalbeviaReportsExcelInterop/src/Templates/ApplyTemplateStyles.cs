/*
 * Applies fixed formatting to template parts. Title cells get 24 pt text, header title cells get
 * bold Dark1 theme text on a solid Accent1 fill, and tables get a built-in light style. Sheets and
 * header value cells are left unchanged.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Templates
{
    /// <inheritdoc />
    public class ApplyTemplateStyles : IApplyTemplateStyles
    {
        /// <inheritdoc />
        public void ApplyToSheet(Worksheet sheet)
        {
        }

        /// <inheritdoc />
        public void ApplyToTitleCell(Range range)
        {
            range.Font.Size = 24;
        }

        /// <inheritdoc />
        public void ApplyToHeaderTitleCell(Range range)
        {
            range.Font.ThemeColor = XlThemeColor.xlThemeColorDark1;
            range.Font.Bold = true;
            range.Interior.Pattern = XlPattern.xlPatternSolid;
            range.Interior.ThemeColor = XlThemeColor.xlThemeColorAccent1;
        }

        /// <inheritdoc />
        public void ApplyToHeaderValueCell(Range range)
        {
        }

        /// <inheritdoc />
        public void ApplyToTable(ListObject table)
        {
            table.TableStyle = "TableStyleLight2";
        }
    }
}
