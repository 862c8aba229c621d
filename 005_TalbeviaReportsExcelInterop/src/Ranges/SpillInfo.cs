using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    /// <summary>
    /// A dynamic array: the cell holding its formula and the range its result spills to. Compared
    /// by value.
    /// </summary>
    public record SpillInfo(Range SpillParent, Range SpillingToRange);
}
