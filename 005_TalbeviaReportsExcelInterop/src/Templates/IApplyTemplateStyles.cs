/*
 * Applies template styling to a whole sheet, a title cell, header title and header value cells, or
 * a ListObject table.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Templates;

public interface IApplyTemplateStyles
{
    void ApplyToSheet(Worksheet sheet);

    void ApplyToTitleCell(Range range);

    void ApplyToHeaderTitleCell(Range range);

    void ApplyToHeaderValueCell(Range range);

    void ApplyToTable(ListObject table);
}
