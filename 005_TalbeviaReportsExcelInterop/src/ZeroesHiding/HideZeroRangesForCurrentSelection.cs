/*
 * Runs zero-hiding on the range currently selected in the Excel application, by orientation.
 * MarkAsAutoHideUnhideAsync first notifies about the hide/unhide behaviour when needed, marks the
 * selection for automatic hide/unhide, then reprocesses every auto-hide range in the active
 * workbook. HideOnlyAsync hides the zero rows or columns of the selection once and does not mark
 * it.
 */
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Ranges;
using Excel = Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class HideZeroRangesForCurrentSelection : IHideZeroRangesForCurrentSelection
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IHideZeroRanges _hideZeroRanges;
        private readonly IAutoHideZeroRangesProcessor _autoHideZeroRanges;
        private readonly INotifyAboutNewHideZeroRangesBehaviour _notifyAboutNewHideZeroRangesBehaviour;

        public HideZeroRangesForCurrentSelection(
            IGetExcelApplication getExcelApplication,
            IHideZeroRanges hideZeroRanges,
            IAutoHideZeroRangesProcessor autoHideZeroRanges,
            INotifyAboutNewHideZeroRangesBehaviour notifyAboutNewHideZeroRangesBehaviour)
        {
            _getExcelApplication = getExcelApplication;
            _hideZeroRanges = hideZeroRanges;
            _autoHideZeroRanges = autoHideZeroRanges;
            _notifyAboutNewHideZeroRangesBehaviour = notifyAboutNewHideZeroRangesBehaviour;
        }

        public async Task MarkAsAutoHideUnhideAsync(RowsOrColumnsOrientation orientation)
        {
            // The cast throws if the selection is not a range, for example when a chart or shape
            // is selected.
            var selection = (Excel.Range)_getExcelApplication.Application.Selection;
            _notifyAboutNewHideZeroRangesBehaviour.NotifyIfNeeded(orientation);
            _autoHideZeroRanges.MarkAsAutoHideUnhide(selection, orientation);

            // Allow lets ranges already processed be processed again, so the selection marked just
            // above is picked up; the last argument is passed as default.
            await _autoHideZeroRanges.ProcessAutoHideRangesInActiveWorkbookAsync(
                HideZeroRangesSameRangeRepeatedProcessingMode.Allow,
                default);
        }

        public async Task HideOnlyAsync(RowsOrColumnsOrientation orientation)
        {
            // The selection is read at call time, so it is whatever the user has selected when the
            // command runs.
            var selection = (Excel.Range)_getExcelApplication.Application.Selection;
            await _hideZeroRanges.ProcessAsync(selection, orientation);
        }
    }
}
