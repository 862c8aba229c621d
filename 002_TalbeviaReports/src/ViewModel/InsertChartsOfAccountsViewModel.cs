/*
 * Inserts a chart of accounts at the active Excel cell for a chosen connection. The constructor
 * loads the active workbook's connections and preselects one when it is the only one.
 * InsertChartOfAccountsCommand runs one of two paths. If dynamic arrays are supported and the cell
 * is outside any table, it writes a single EXPANDACCOUNTRANGE formula. Otherwise it warms the
 * connection's account cache and writes the sorted account codes down a column. Success sets
 * DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Autofac;

using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.Data;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Mvvm;
using Talbevia.Reports.ExcelInterop.Mvvm;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.ViewModel;

namespace Talbevia.Reports.ViewModel
{
    public class InsertChartsOfAccountsViewModel
        : BasicDialogViewModel
        , IInsertChartOfAccountsViewModel
        , IBasicDialogViewModel
    {
        private IConnectionListViewModel _selectedConnection;
        private bool _shouldIncludeActiveAccountsOnly;
        private readonly IMessageBoxErrorHandler _messageBoxErrorHandler;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IGetLoadedConnections _loadedConnections;
        private readonly IAreDynamicArraysSupported _areDynamicArraysSupported;
        private readonly IGetActiveWorkbookName _getActiveWorkbookName;
        private readonly IConnectionListViewModelFactory _connectionListViewModelFactory;
        private readonly IIsActiveCellInsideTable _isActiveCellInsideTable;
        /// <summary>
        /// A factory is called once per insert, so each run gets its own scope around the Excel
        /// work.
        /// </summary>
        private readonly Func<IIndicateLongExcelOperationScope> _longExcelOperationScopeFactory;
        private ICommand _insertChartOfAccountsCommand;

        public override string HelpUrl
            => "https://support.reports.example/hc/articles/360016266051";

        /// <summary>
        /// Created on first read and cached, so every binding shares one command instance.
        /// </summary>
        public ICommand InsertChartOfAccountsCommand
            => (_insertChartOfAccountsCommand
                    ?? (_insertChartOfAccountsCommand = new AwaitableRelayCommand(InsertChartOfAccounts)));

        /// <summary>
        /// The constructor replaces this initial empty collection, so Connections is not null once
        /// construction finishes.
        /// </summary>
        public ObservableCollection<IConnectionListViewModel> Connections { get; } = new ObservableCollection<IConnectionListViewModel>();

        public InsertChartsOfAccountsViewModel(
            IMessageBoxErrorHandler messageBoxErrorHandler
          , IMessageBoxService messageBoxService
          , IGetLoadedConnections loadedConnections
          , IGetActiveWorkbookName getActiveWorkbookName
          , IAreDynamicArraysSupported areDynamicArraysSupported
          , IConnectionListViewModelFactory connectionListViewModelFactory
          , IIsActiveCellInsideTable isActiveCellInsideTable
          , Func<IIndicateLongExcelOperationScope> longExcelOperationScopeFactory)
        {
            _messageBoxErrorHandler = messageBoxErrorHandler;
            _messageBoxService = messageBoxService;
            _loadedConnections = loadedConnections;
            _areDynamicArraysSupported = areDynamicArraysSupported;
            _getActiveWorkbookName = getActiveWorkbookName;
            _connectionListViewModelFactory = connectionListViewModelFactory;
            _isActiveCellInsideTable = isActiveCellInsideTable;
            _longExcelOperationScopeFactory = longExcelOperationScopeFactory;

            // Looks up the active workbook's name and wraps each connection loaded for it as a
            // list item through the factory.
            Connections = new ObservableCollection<IConnectionListViewModel>(_loadedConnections.GetLoadedConnections(_getActiveWorkbookName.ActiveWorkbookName).Select(_connectionListViewModelFactory.Create));

            // With exactly one connection it is selected up front. With none or several, the user
            // must pick one. Running with nothing selected shows a warning and inserts nothing.
            if (Connections.Count == 1)
                SelectedConnection = Connections[0];
        }

        public bool ShouldOnlyIncludeActiveAccounts
        {
            get => _shouldIncludeActiveAccountsOnly;
            set => Set(ref _shouldIncludeActiveAccountsOnly, value);
        }

        public IConnectionListViewModel SelectedConnection
        {
            get => _selectedConnection;
            set => Set(ref _selectedConnection, value);
        }

        async Task InsertChartOfAccounts()
        {
            if (_selectedConnection == null)
            {
                _messageBoxService.ShowOrScheduleWarning(Reports.Properties.Resources.Connection, Reports.Properties.Resources.PleaseSelectConnection);
                return;
            }

            // await using disposes the scope asynchronously on every exit from the block,
            // including both early returns and exceptions.
            await using (_longExcelOperationScopeFactory())
            {
                var connection = _selectedConnection.Connection;

                // Both conditions are needed for the formula path. Inside a table, or without
                // dynamic array support, the code falls through to writing fixed values. The third
                // formula argument is FALSE when only active accounts are wanted and TRUE
                // otherwise. For example, a connection named Main with active-only set gives
                // =EXPANDACCOUNTRANGE("Main",,FALSE).
                if (_areDynamicArraysSupported.AreDynamicArraysSupported && !_isActiveCellInsideTable.IsActiveCellInsideAnyTable)
                {
                    ((dynamic)Common.ExcelApplication.ActiveCell).Formula2 = $"=EXPANDACCOUNTRANGE(\"{connection.Name}\",,{(ShouldOnlyIncludeActiveAccounts ? "FALSE" : "TRUE")})";

                    // Returns right after writing the formula, so the account cache is never read
                    // on this path.
                    DialogResult = true;
                    return;
                }

                // The cache comes from the connection's own scope, so each connection reads its
                // own accounts.
                var container = Common.GetConnectionScope(connection);
                var cache = container.Context.Resolve<ICache<string, Account>>();
                await cache.WarmupAsync();

                // Starts as the cache's collection itself. It is replaced by a filtered copy only
                // when active-only is chosen.
                ICollection<Account> accountsToInsert = cache.Values;

                if (ShouldOnlyIncludeActiveAccounts)
                    accountsToInsert = accountsToInsert.Where(a => a.Active).ToList();

                if (accountsToInsert.Count > 0)
                {
                    // Keys and values are the same trimmed code, so the list serves only to sort
                    // codes with the default string comparer. Add throws ArgumentException if two
                    // accounts trim to the same code, for example "100 " and "100".
                    SortedList<string, string> accountDescriptions = new SortedList<string, string>(accountsToInsert.Count);
                    foreach (var account in accountsToInsert)
                    {
                        string accountCD = account.AccountCD.TrimEnd();
                        accountDescriptions.Add(accountCD, accountCD);
                    }

                    // Runs from the active cell down Count - 1 further rows, one cell per code.
                    // With 3 codes, Offset[2, 0] gives a three-row range.
                    dynamic resultRange = Common.ExcelApplication.ActiveSheet.Range(Common.ExcelApplication.ActiveCell, Common.ExcelApplication.ActiveCell.Offset[accountDescriptions.Count - 1, 0]);
                    // Text format is set before the values are written, so a code such as "0010"
                    // keeps its leading zeros instead of being turned into a number.
                    resultRange.NumberFormat = "@";
                    // Transpose turns the one-dimensional array, which Excel treats as a row, into
                    // a column that matches the range's shape.
                    resultRange.Value = Common.ExcelApplication.WorksheetFunction.Transpose(accountDescriptions.Values.ToArray());

                    DialogResult = true;
                }
                else
                {
                    // Reached when no accounts remain after filtering. The problem goes to the
                    // error handler without stack trace details, and DialogResult stays unset.
                    _messageBoxErrorHandler.HandleIfNeeded(new TalbeviaException(Reports.Properties.Resources.NothingToInsert) { Title = Reports.Properties.Resources.Connection, ShouldOfferStackTraceDetails = false });
                }
            }
        }

    }
}
