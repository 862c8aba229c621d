/*
 * Applies zero-range hiding to the current selection, either once or by registering it for
 * automatic hide and unhide.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public interface IHideZeroRangesForCurrentSelection
{
Task HideOnlyAsync( RowsOrColumnsOrientation orientation );
Task AddToAutoHideUnhideAsync( RowsOrColumnsOrientation orientation );
}
}
