/*
 * Ribbon-level actions on the current Excel selection: one remembers the selection for automatic
 * hiding and immediately processes the active workbook, the other hides zero rows or columns in
 * the selection once without remembering it.
 */
using Microsoft.Office.Interop.Excel;
using System.Threading.Tasks;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class HideZeroRangesForCurrentSelection : IHideZeroRangesForCurrentSelection
    {
        private readonly IGetExcelApplication _getExcelApplication;
        private readonly IHideZeroRanges _hideZeroRanges;
        private readonly IAutoHideZeroRanges _autoHideZeroRanges;
        private readonly INotifyAboutNewHideZeroRangesBehaviour _notifyAboutNewHideZeroRangesBehaviour;

        public HideZeroRangesForCurrentSelection(IGetExcelApplication getExcelApplication, 
            IHideZeroRanges hideZeroRanges,
            IAutoHideZeroRanges autoHideZeroRanges,
            INotifyAboutNewHideZeroRangesBehaviour notifyAboutNewHideZeroRangesBehaviour)
        {
            _getExcelApplication = getExcelApplication;
            _hideZeroRanges = hideZeroRanges;
            _autoHideZeroRanges = autoHideZeroRanges;
            _notifyAboutNewHideZeroRangesBehaviour = notifyAboutNewHideZeroRangesBehaviour;
        }

        public async Task AddToAutoHideUnhideAsync(RowsOrColumnsOrientation orientation)
        {
            var range = (Range)_getExcelApplication.Application.Selection;
            // The explanation dialog is shown before the area is remembered and processed.
            _notifyAboutNewHideZeroRangesBehaviour.NotifyIfNeeded(orientation);
            _autoHideZeroRanges.AddToAutoHideUnhide(range, orientation);
            // Allow mode processes every remembered area even if its digest is unchanged, so the
            // user sees the result at once.
            await _autoHideZeroRanges.ProcessAutoHideRangesInActiveWorkbookAsync(HideZeroRangesSameRangeRepeatedProcessingMode.Allow);
        }

        public async Task HideOnlyAsync(RowsOrColumnsOrientation orientation)
        {
            var range = (Range)_getExcelApplication.Application.Selection;
            // HideOnly leaves hidden rows or columns hidden even when they now contain values.
            await _hideZeroRanges.ProcessAsync(range, orientation, HideZeroRangesHidingMode.HideOnly);
        }
    }
}
