/*
 * Unhides all rows or all columns of a range, as chosen by the orientation.
 */
using Range = Microsoft.Office.Interop.Excel.Range;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   public interface IUnhideAllRowsOrColumns
   {
      void Unhide(Range range, RowsOrColumnsOrientation orientation);
   }
}
