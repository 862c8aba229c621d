/*
 * Disposable contract for automatic zero-range hiding: ranges are registered with an orientation,
 * processed for a given workbook or for the active one, and forgotten per worksheet.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ExcelInterop.Ranges;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
public partial interface IAutoHideZeroRanges : IDisposable
{
/// <summary>
/// Both process methods take a mode for ranges unchanged since earlier processing and an optional
/// nullable cancellation token that defaults to null.
/// </summary>
Task ProcessAutoHideRangesInActiveWorkbookAsync( HideZeroRangesSameRangeRepeatedProcessingMode unchangedRangesRepeatedProcessing , CancellationToken? cancellationToken = default);
Task ProcessAutoHideRangesAsync( Workbook workbook , HideZeroRangesSameRangeRepeatedProcessingMode unchangedRangesRepeatedProcessing , CancellationToken? cancellationToken = default );
void AddToAutoHideUnhide( Range range , RowsOrColumnsOrientation orientation );
void ForgetAutoHideRangesOnWorksheet( Worksheet worksheet );
}
}
