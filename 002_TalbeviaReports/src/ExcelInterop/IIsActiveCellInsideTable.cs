/*
 * Boolean telling whether the active cell lies inside any table.
 */
namespace Talbevia.Reports.ExcelInterop
{
public interface IIsActiveCellInsideTable
{
bool IsActiveCellInsideAnyTable{ get; }
}
}
