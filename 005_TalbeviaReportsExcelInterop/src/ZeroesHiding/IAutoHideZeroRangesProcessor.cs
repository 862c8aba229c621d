/*
 * Contract for automatically hiding zero-only rows or columns. A range is marked for automatic
 * hide and unhide along an orientation. Marked ranges are then processed either for a given
 * workbook or for the active one, and this can be cancelled through an optional token. The
 * repeated-processing mode decides how ranges left unchanged since the last pass are treated.
 * Marks can be forgotten for a whole worksheet.
 */
using System.Threading;
using System.Threading.Tasks;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using Range = Microsoft.Office.Interop.Excel.Range;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   public interface IAutoHideZeroRangesProcessor
   {
      Task ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode unchangedRangesRepeatedProcessing, CancellationToken? cancellationToken = null);
      Task ProcessAutoHideRangesAsync(Workbook workbook, HideZeroRangesSameRangeRepeatedProcessingMode unchangedRangesRepeatedProcessing, CancellationToken? cancellationToken = null);
      void MarkAsAutoHideUnhide(Range range, RowsOrColumnsOrientation orientation);
      void ForgetAutoHideRangesOnWorksheet(Worksheet worksheet);
   }
}
