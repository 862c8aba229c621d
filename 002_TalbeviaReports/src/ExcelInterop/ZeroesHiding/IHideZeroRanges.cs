/*
 * Asynchronously hides zero ranges within one range, or also unhides them, by row or column
 * orientation, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public interface IHideZeroRanges
{
Task ProcessAsync( Range range , RowsOrColumnsOrientation orientation , HideZeroRangesHidingMode mode , CancellationToken? token = default );
}
}
