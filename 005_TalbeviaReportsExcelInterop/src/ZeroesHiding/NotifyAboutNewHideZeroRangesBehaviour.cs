/*
 * Shows a one-time modal that explains automatic hiding of zero rows or columns, unless the user
 * has already asked not to see it again. The constructor opens storage scoped to RegistryKey.
 * NotifyIfNeeded reads the stored flag and builds a message-with-checkbox view model with wording
 * for the given orientation. It then shows the model modally, and it writes the flag as true only
 * if the checkbox is checked afterwards, so later calls return early.
 */
using System;
using System.Collections.Immutable;
using Talbevia.Reports.Core.Persistence;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Ranges;
using Talbevia.Reports.ExcelInterop.View;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
    public class NotifyAboutNewHideZeroRangesBehaviour : INotifyAboutNewHideZeroRangesBehaviour
    {
        private readonly IShowDialog _showDialog;
        private readonly MessageWithCheckboxViewModel.Factory _viewModelFactory;
        private readonly IRegistryKeyStorage _storage;

        public const string DoNotShowAgainValueName = "AutoHideRowsNewFunctionalityDoNotShowAgain";
        public const string RegistryKey = "HideZeroRows";

        public NotifyAboutNewHideZeroRangesBehaviour(
            IShowDialog showDialog,
            Talbevia.Reports.Core.Persistence.RegistryKeyStorage.Factory registryKeyStorageFactory,
            MessageWithCheckboxViewModel.Factory viewModelFactory)
        {
            _showDialog = showDialog;
            _storage = registryKeyStorageFactory(RegistryKey);
            _viewModelFactory = viewModelFactory;
        }

        public void NotifyIfNeeded(RowsOrColumnsOrientation orientation)
        {
            // Any orientation other than Rows gets the column wording.
            var (entityName, messageTitle) = orientation == RowsOrColumnsOrientation.Rows
                ? (Resources.Rows, Resources.RibbonLabelHideZeroRowsAutoHideUnhide)
                : (Resources.Columns, Resources.RibbonLabelHideZeroColumnsAutoHideUnhide);

            // A missing value counts as false, so the dialog keeps appearing until the flag has
            // been stored as true.
            if (_storage.FindBool(DoNotShowAgainValueName).GetValueOrDefault())
                return;

            var viewModel = _viewModelFactory(
                messageTitle,
                Resources.HideZeroP0NewFunctionalityExplanationUseP1UnderP2ToClearRemembered.Format(
                    entityName.ToLowerInvariant(),
                    Resources.RibbonLabelUnhideAllAndForgetAutoHideUnhideRanges,
                    Resources.RibbonLabelUnhideAllButton),
                Resources.DontShowThisAgain,
                Resources.OK,
                "https://help.example/support/solutions/articles/153000018597-hide-zero-rows");
            // IsCheckboxChecked is read after the modal call returns, so it holds the state the
            // user left when closing the dialog.
            _showDialog.ShowModal<MessageWithCheckbox, IMessageWithCheckboxViewModel>(viewModel);

            // An unchecked box writes nothing, so this method never resets a flag that is already
            // stored.
            if (viewModel.IsCheckboxChecked)
                _storage.SetValue(DoNotShowAgainValueName, true);
        }
    }
}
