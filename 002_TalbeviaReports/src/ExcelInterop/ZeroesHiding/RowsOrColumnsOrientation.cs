/*
 * Selects whether an operation works on rows or on columns.
 */
namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public enum RowsOrColumnsOrientation
{
Rows,
Columns
}
}
