/*
 * Single parameterless command that recalculates everything in Excel.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IExcelRecalculateAll
{
void RecalculateAll( );
}
}
