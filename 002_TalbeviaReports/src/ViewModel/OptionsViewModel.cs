/*
 * Edits the active workbook's options in a dialog and writes them back when the user confirms. The
 * constructor loads the stored options once and copies the general flags into backing fields. It
 * then builds one item view model per generic inquiry option that belongs to a loaded connection,
 * sorted by connection name and then by inquiry name. EditGIOptionCommand opens an editor for one
 * item and records whether any accepted edit changed something. OKCommand builds a fresh options
 * object, clears inquiry caches for modified smart-refresh items, saves the options, and may start
 * a workbook refresh.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Talbevia.Reports.Service;
using Talbevia.Reports.Inquiry.Caching;
using Talbevia.Reports.Properties;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.Mvvm.Services;
using IShowConfirmationDialog = Talbevia.Reports.ExcelInterop.Mvvm.Services.INonThreadSafeShowMessageBox;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Database;
using Talbevia.Reports.Exceptions;
using Talbevia.Reports.ExcelInterop;
using System.Windows.Forms;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.ExcelInterop.ViewModel;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;

namespace Talbevia.Reports.ViewModel
{
    class OptionsViewModel : BasicDialogViewModel, IOptionsViewModel
    {
        public override string HelpUrl => "https://support.talbevia.com/hc/articles/360025479111";

        private bool _ignoreNoMatchRange;
        private bool _refreshDataOnOpen;
        private bool _refreshExternalDataOnRefresh;
        private bool _shouldUseFastButUnreliableRemoveAllFormulasAlgorithm;
        private BalanceSign _accountBalanceSign;
        private readonly IEnumerable<AcumaticaConnection> _loadedConnections;
        private ObservableCollection<IGIOptionItemViewModel> _giOptionItems;
        private readonly IShowConfirmationDialog _showConfirmationDialog;
        private readonly IGIOptionEditor _giOptionEditor;
        /// <summary>
        /// This flag is set only by an accepted edit that modified an item. OK reads it when
        /// deciding whether to refresh the workbook.
        /// </summary>
        private bool _giOptionsChanged;
        /// <summary>
        /// The stored options are kept unchanged so that OK can compare the edited values with what
        /// was stored when the dialog opened.
        /// </summary>
        private readonly WorkbookOptions _originalGeneralOptions;
        private readonly IConnectionScopeResolver _connectionScopeResolver;
        private IAsyncCommand<IGIOptionItemViewModel> _editGIOptionCommand;
        private ICommand _okCommand;
        private readonly IGetActiveWorkbook _activeWorkbook;
        private readonly ISaveOptionsToWorkbook _saveOptionsToWorkbookService;
        private readonly IRefreshActiveWorkbookService _refreshActiveWorkbookService;
        private readonly ISwitchToMainThread _switchToMainThread;
        private readonly Func<IDisableWarningsScope> _disableWarningsScopeFactory;

        public ICommand OKCommand => _okCommand ?? (_okCommand = new RelayCommand(OK));
        public IAsyncCommand<IGIOptionItemViewModel> EditGIOptionCommand => _editGIOptionCommand ?? (_editGIOptionCommand = new AwaitableRelayCommand<IGIOptionItemViewModel>(EditGIOption));

        public Dictionary<BalanceSign, string> AccountBalanceSignValues { get; } = new Dictionary<BalanceSign, string>
        {
            { BalanceSign.Reversed, Resources.BalanceSignReversed },
            { BalanceSign.Normal, Resources.BalanceSignNormal }
        };

        public OptionsViewModel(IGIOptionEditor giOptionEditor, IShowConfirmationDialog showConfirmationDialog, IGetWorkbookOptions getWorkbookOptions,
                                IGetActiveWorkbook activeWorkbook, IGetLoadedConnections loadedConnectionsService, IGIOptionItemViewModelFactory gIOptionItemViewModelFactory,
                                IConnectionScopeResolver connectionScopeResolver, ISaveOptionsToWorkbook saveOptionsToWorkbookService,
                                IRefreshActiveWorkbookService refreshActiveWorkbookService, ISwitchToMainThread switchToMainThread,
                                Func<IDisableWarningsScope> disableWarningsScopeFactory)
        {
            _giOptionEditor = giOptionEditor;
            _showConfirmationDialog = showConfirmationDialog;
            _activeWorkbook = activeWorkbook;
            _connectionScopeResolver = connectionScopeResolver;
            // Options are looked up by the active workbook's name, and the same lookup is repeated
            // for the loaded connections below.
            _originalGeneralOptions = getWorkbookOptions.GetWorkbookOptions(_activeWorkbook.FindActiveWorkbook().Name);
            // This call must come after _originalGeneralOptions is assigned, because it copies
            // values from it.
            PresetPropertiesFromOriginalGeneralOptions();
            _loadedConnections = loadedConnectionsService.GetLoadedConnections(_activeWorkbook.FindActiveWorkbook().Name);
            // Only options whose ConnectionID matches a loaded connection get an item, so options
            // belonging to connections that are not loaded are not listed.
            var allGIOptions = _loadedConnections.SelectMany(connection => _originalGeneralOptions
                .GIOptions.Values.Where(option => option.ConnectionID == connection.ID).Select(option => gIOptionItemViewModelFactory.Create(connection, option)));
            // The inquiry named by Constants.CustomizationProjectVersionInquiryName is left out of
            // the list; the name comparison ignores case.
            GIOptionItems = new ObservableCollection<IGIOptionItemViewModel>(allGIOptions
                .Where(x => !x.Name.Equals(Constants.CustomizationProjectVersionInquiryName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(o => o.ConnectionName).ThenBy(o => o.Name));
            _saveOptionsToWorkbookService = saveOptionsToWorkbookService;
            _refreshActiveWorkbookService = refreshActiveWorkbookService;
            _switchToMainThread = switchToMainThread;
            _disableWarningsScopeFactory = disableWarningsScopeFactory;
        }

        /// <summary>
        /// The backing fields are written directly instead of through the properties, so no change
        /// notifications are raised during construction.
        /// </summary>
        private void PresetPropertiesFromOriginalGeneralOptions()
        {
            _ignoreNoMatchRange = _originalGeneralOptions.IgnoreNoMatchRange;
            _refreshDataOnOpen = _originalGeneralOptions.RefreshDataOnOpen;
            _refreshExternalDataOnRefresh = _originalGeneralOptions.RefreshExternalDataOnRefresh;
            _accountBalanceSign = _originalGeneralOptions.AccountBalanceSign;
            _shouldUseFastButUnreliableRemoveAllFormulasAlgorithm = _originalGeneralOptions.ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm;
        }

        public bool ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm
        {
            get { return _shouldUseFastButUnreliableRemoveAllFormulasAlgorithm; }
            set { Set(ref _shouldUseFastButUnreliableRemoveAllFormulasAlgorithm, value); }
        }
        public bool RefreshDataOnOpen { get { return _refreshDataOnOpen; } set { Set(ref _refreshDataOnOpen, value); } }
        public bool RefreshExternalDataOnRefresh { get { return _refreshExternalDataOnRefresh; } set { Set(ref _refreshExternalDataOnRefresh, value); } }
        public bool IgnoreNoMatchRange { get { return _ignoreNoMatchRange; } set { Set(ref _ignoreNoMatchRange, value); } }
        public BalanceSign AccountBalanceSign { get { return _accountBalanceSign; } set { Set(ref _accountBalanceSign, value); } }
        /// <summary>
        /// This value is computed on each read and raises no change notification of its own.
        /// </summary>
        public bool ShouldShowGIOptions => GIOptionItems.Count > 0;
        public ObservableCollection<IGIOptionItemViewModel> GIOptionItems { get => _giOptionItems ?? (_giOptionItems = new ObservableCollection<IGIOptionItemViewModel>()); set => Set(ref _giOptionItems, value); }

        private async Task EditGIOption(IGIOptionItemViewModel viewModel)
        {
            try
            {
                // The flag is set only when the editor returns true and the item reports a
                // modification. Cancelling, or accepting without changes, leaves the flag as it
                // was.
                var dialogResult = await _giOptionEditor.ShowAsync(viewModel);

                if (dialogResult && viewModel.IsModified)
                {
                    _giOptionsChanged = true;
                }
            }
            catch (MetadataEntityNotFoundException exception)
            {
                // The confirmation dialog service is not thread safe, so execution returns to the
                // main thread before the dialog is shown.
                await _switchToMainThread.YieldAsync();

                if (_showConfirmationDialog.ShowErrorOkCancel(string.Format(
                    Resources.GenericInquiryNotFoundInSystemRemoveFromList, exception.EntityName)) == System.Windows.Forms.DialogResult.OK)
                {
                    // Removing the item also drops its option from what OK saves, because OK
                    // builds the GI options only from the listed items.
                    GIOptionItems.Remove(viewModel);
                }
            }
        }

        private void OK()
        {
            var activeWorkbook = _activeWorkbook.FindActiveWorkbook();
            // A new options object is built instead of changing the original, which stays
            // available for the comparison in requiresRefreshAfterSave.
            var newOptions = new WorkbookOptions
            {
                IgnoreNoMatchRange = IgnoreNoMatchRange,
                RefreshDataOnOpen = RefreshDataOnOpen,
                AccountBalanceSign = AccountBalanceSign,
                RefreshExternalDataOnRefresh = RefreshExternalDataOnRefresh,
                ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm = ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm
            };

            foreach (var item in GIOptionItems)
            {
                var giOptions = giOptionFromGIOptionItem(item);
                // Entries are stored by each option's Key, so an item with the same Key as an
                // earlier one replaces it.
                newOptions.GIOptions[giOptions.Key] = giOptions;

                // Only modified items in smart refresh mode clear their cached data; items in
                // other modes and unchanged items keep their cache.
                if (item.IsModified && giOptions.RefreshMode == InquiryRefreshMode.SmartRefresh)
                {
                    // Single requires exactly one loaded connection with this ID. The items were
                    // built from this same connection list, so the ID comes from it.
                    var connection = _loadedConnections.Single(connection => connection.ID == giOptions.ConnectionID);
                    var clearInquiryCache = _connectionScopeResolver.Resolve<IClearInquiryCache>(connection);
                    var databaseWriter = _connectionScopeResolver.Resolve<IConnectionDatabaseWriter>(connection);

                    // The cache for this inquiry name is cleared inside a write transaction on
                    // that connection's database.
                    databaseWriter.ExecuteWriteTransaction(database =>
                        clearInquiryCache.ClearInquiryCache(database, giOptions.Name));
                }
            }

            _saveOptionsToWorkbookService.SaveOptionsToWorkbook(activeWorkbook, newOptions);

            // Changes to refresh-on-open, external refresh or the removal algorithm flag are saved
            // but do not start a refresh. Only GI option edits, the balance sign and
            // IgnoreNoMatchRange do.
            if (requiresRefreshAfterSave())
            {
                // The refresh task is not awaited, so the warnings scope ends as soon as the call
                // returns its task. It therefore covers only the part of the refresh that runs
                // before it first yields.
                using (_disableWarningsScopeFactory())
                {
                    // KeepCache leaves the cached inquiry data in place; caches for modified
                    // smart-refresh inquiries were already cleared in the loop above.
                    _ = _refreshActiveWorkbookService.RefreshActiveWorkbookAsync(CacheClearingBehavior.KeepCache);
                }
            }

            DialogResult = true;


            // Copies the six editable fields of an item into a new GIOption; any other GIOption
            // members keep their defaults.
            GIOption giOptionFromGIOptionItem(IGIOptionItemViewModel item)
            {
                return new GIOption
                {
                    ConnectionID = item.ConnectionID,
                    KeyFields = item.KeyFields,
                    Name = item.Name,
                    RefreshMode = item.RefreshMode,
                    SmartRefreshField = item.SmartRefreshField,
                    ShouldLoadEntireInquiryAndFilterLocally = item.ShouldLoadEntireInquiryAndFilterLocally
                };
            }

            // Compares the current backing fields with the stored originals. For example, a
            // balance sign changed from Normal to Reversed returns true even when nothing else
            // changed.
            bool requiresRefreshAfterSave()
            {
                return _giOptionsChanged
                       || _originalGeneralOptions.AccountBalanceSign != _accountBalanceSign
                       || _originalGeneralOptions.IgnoreNoMatchRange != _ignoreNoMatchRange;
            }
        }
    }
}
