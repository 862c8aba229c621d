/*
 * Hides zero-only rows or columns within a range along one orientation, asynchronously, with an
 * optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Range = Microsoft.Office.Interop.Excel.Range;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   public interface IHideZeroRanges
   {
      Task ProcessAsync(Range range, RowsOrColumnsOrientation orientation, CancellationToken? token = null);
   }
}
