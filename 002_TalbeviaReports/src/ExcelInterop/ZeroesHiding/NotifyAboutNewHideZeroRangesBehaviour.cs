/*
 * Shows a one-time modal explanation when a user first enables automatic hiding of zero rows or
 * columns, unless a registry flag says not to show it again. Ticking the dialog's checkbox stores
 * that flag, so later calls return without a dialog.
 */
using Flurl;
using Talbevia.Reports.Core.Persistence;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;
using Talbevia.Reports.View;
using Talbevia.Reports.ViewModel;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class NotifyAboutNewHideZeroRangesBehaviour : INotifyAboutNewHideZeroRangesBehaviour
    {
        private readonly IShowDialog _showDialog;
        private readonly MessageWithCheckboxViewModel.Factory _viewModelFactory;
        private readonly IRegistryKeyStorage _storage;
        public const string RegistryKey = "HideZeroRows";
        public const string DoNotShowAgainValueName = "AutoHideRowsNewFunctionalityDoNotShowAgain";

        public NotifyAboutNewHideZeroRangesBehaviour(IShowDialog showDialog, RegistryKeyStorage.Factory registryKeyStorageFactory, MessageWithCheckboxViewModel.Factory viewModelFactory)
        {
            _showDialog = showDialog;
            // All values are read and written under the one registry key given here.
            _storage = registryKeyStorageFactory(RegistryKey);
            _viewModelFactory = viewModelFactory;
        }

        public void NotifyIfNeeded(RowsOrColumnsOrientation orientation)
        {
            // Comparing with true treats a missing value as not set, so the dialog appears until
            // the user opts out.
            var doNotShowAgain = _storage.FindBool(DoNotShowAgainValueName);
            if (doNotShowAgain == true)
                return;

            // Any orientation other than Rows gets the columns wording.
            var (rowsOrColumns, hideCaption) = orientation switch
            {
                RowsOrColumnsOrientation.Rows => (Resources.Rows, Resources.RibbonLabelHideZeroRowsAutoHideUnhide),
                _ => (Resources.Columns, Resources.RibbonLabelHideZeroColumnsAutoHideUnhide),
            };
            // The message text is filled with the lower-cased rows or columns word and the two
            // ribbon labels that clear remembered areas.
            var viewModel = _viewModelFactory(hideCaption,
                Resources.HideZeroP0NewFunctionalityExplanationUseP1UnderP2ToClearRemembered.Format(rowsOrColumns.ToLowerInvariant(), Resources.RibbonLabelUnhideAllAndForgetAutoHideUnhideRanges, Resources.RibbonLabelUnhideAllButton),
                Resources.DontShowThisAgain,
                Resources.OK,
                "https://help.example/hc/articles/360026610772");
            // The call blocks until the dialog closes, so the checkbox is read after the user's
            // choice.
            _showDialog.ShowModal<MessageWithCheckbox, IMessageWithCheckboxViewModel>(viewModel);
            // An unticked checkbox writes nothing, leaving the dialog enabled for next time.
            if (viewModel.IsCheckboxChecked)
            {
                _storage.SetValue(DoNotShowAgainValueName, true);
            }
        }
    }
}
