/*
 * Applies a BlankRangesProcessingMode to a range along rows or columns, for example hiding
 * consecutive or all zero-only lines.
 */
using Range = Microsoft.Office.Interop.Excel.Range;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   public interface IProcessBlanks
   {
      void Process(Range range, BlankRangesProcessingMode blankRangesProcessingMode, RowsOrColumnsOrientation orientation);
   }
}
