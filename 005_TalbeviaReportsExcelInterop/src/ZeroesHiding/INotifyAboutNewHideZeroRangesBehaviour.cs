/*
 * Shows a notice about the hide-zero-ranges behaviour for an orientation when one is needed.
 */
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   public interface INotifyAboutNewHideZeroRangesBehaviour
   {
      void NotifyIfNeeded(RowsOrColumnsOrientation orientation);
   }
}
