/*
 * Acts on the current selection along an orientation: hide its zero ranges once, or mark it for
 * automatic hide and unhide.
 */
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   public interface IHideZeroRangesForCurrentSelection
   {
      Task HideOnlyAsync(RowsOrColumnsOrientation orientation);
      Task MarkAsAutoHideUnhideAsync(RowsOrColumnsOrientation orientation);
   }
}
