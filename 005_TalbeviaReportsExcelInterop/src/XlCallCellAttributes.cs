/*
 * Named numeric codes with explicit values, so reordering the members does not change any value.
 */
namespace Talbevia.Reports.ExcelInterop
{
    public enum XlCallCellAttributes
    {
        Value = 5,

        NumberFormat = 7,

        RawFormula = 41,

        HasArray = 49,

        DisplayedValue = 53
    }
}
