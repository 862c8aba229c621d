/*
 * Computes general-ledger amounts for spreadsheet functions and lists the members of branch and
 * consolidation-account ranges as range strings. A balance request validates and coerces the
 * function arguments and resolves the ledger, account, subaccount and branch ranges through the
 * range lookups. It then warms the shared GL history cache for every ledger and financial year
 * involved, walks the ledger/account/subaccount/branch combinations and sums one amount per chosen
 * history record. Date-based requests first clip the records of the first and last period using
 * per-date transactions. The interface method reuses the same combination walk and amount rules to
 * report which combinations have any non-zero posted amount in a period interval. Each path awaits
 * its warmups before the walk reads the cache's segment index and records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Data;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.FinancialPeriods;
using Talbevia.Reports.GeneralLedger;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Ranges;
using Talbevia.Reports.Drilldown;
using Talbevia.Reports.Util;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports
{
    /// <summary>
    /// The interface method is implemented explicitly, so it is reachable only through the
    /// interface type. The list and balance methods are ordinary public members.
    /// </summary>
    public class GLHelper : IGetHistoryCombinationsWithActivityOrBalanceInPeriodInterval
    {
        /// <summary>
        /// Shared history cache. Each public path awaits its warmup calls on it before reading
        /// HistorySegments or fetching records with GetAsync.
        /// </summary>
        private readonly IGLHistoryCache _glHistory;
        /// <summary>
        /// Financial period records keyed by period string. They supply the Period of each
        /// PeriodPoint built in GetAccountBalanceAsync.
        /// </summary>
        private readonly ICache<string, FinPeriod> _finPeriods;
        private readonly ICache<string, Account[]> _accountConsol;
        private readonly ICache<string, Branch[]> _companies;
        private readonly IGetItemsInRange<Account> _accountsRangeCache;
        private readonly IGetItemsInRange<Branch[]> _companiesRangeCache;
        private readonly IGetItemsInRange<Account[]> _accountsConsolRangeCache;
        private readonly IGetItemsInRange<Subaccount> _subaccountsRangeCache;
        private readonly IGetItemsInRange<Branch> _branchesRangeCache;
        private readonly IGetItemsInRange<AccountClass> _accountClassesRangeCache;
        private readonly IGetItemsInRange<Ledger> _ledgersRangeCache;
        private readonly IDrilldownDataCollector _drillDownDataCollector;
        private readonly IFinancialPeriodComparer _financialPeriodComparer;
        private readonly IGetFinancialPeriodsWithinInterval _getFinancialPeriodsWithinInterval;
        private readonly IGetFinancialPeriodYear _getFinancialPeriodYear;
        private readonly IFinancialPeriodFormatter _financialPeriodFormatter;
        private readonly IFinancialPeriodHelper _financialPeriodHelper;
        private readonly ICoerceExcelParameterValueToDateTimeOrString _parameterValueToDateTimeOrString;
        /// <summary>
        /// Narrows an account list by account classes and marks items for subtraction. It receives
        /// a null class list when no class argument was given.
        /// </summary>
        private readonly IFilterAndMarkAccountsForSubtractionByClass _filterAndMarkAccountsForSubtractionByClass;
        private readonly IEnsureArgumentSpecified _ensureArgumentSpecified;
        private readonly IIsArgumentMissing _isArgumentMissing;
        private readonly ICoerceExcelParameterValueToEnum _coerceExcelParameterValueToEnumService;
        private readonly IEnsureFinancialPeriodExists _ensureFinancialPeriodExists;

        public GLHelper(
            IComponentContext context,
            IDrilldownDataCollector drilldownDataCollector,
            IGetFinancialPeriodsWithinInterval getFinancialPeriodsWithinInterval,
            IGetFinancialPeriodYear getFinancialPeriodYear,
            IFinancialPeriodComparer financialPeriodComparer,
            IFinancialPeriodFormatter financialPeriodFormatter,
            IFinancialPeriodHelper financialPeriodHelper,
            ICoerceExcelParameterValueToDateTimeOrString parameterValueToDateTimeOrString,
            IFilterAndMarkAccountsForSubtractionByClass filterAndMarkAccountsForSubtractionByClass,
            IEnsureArgumentSpecified ensureArgumentSpecified,
            IIsArgumentMissing isArgumentMissing,
            ICoerceExcelParameterValueToEnum coerceExcelParameterValueToEnumService,
            IEnsureFinancialPeriodExists ensureFinancialPeriodExists)
        {
            // The caches and range lookups are taken from the container here. Every other
            // dependency arrives as a constructor parameter.
            _glHistory = context.Resolve<IGLHistoryCache>();
            _finPeriods = context.Resolve<ICache<string, FinPeriod>>();
            _accountConsol = context.Resolve<ICache<string, Account[]>>();
            _companies = context.Resolve<ICache<string, Branch[]>>();
            _accountsRangeCache = context.Resolve<IGetItemsInRange<Account>>();
            _accountsConsolRangeCache = context.Resolve<IGetItemsInRange<Account[]>>();
            _companiesRangeCache = context.Resolve<IGetItemsInRange<Branch[]>>();
            _subaccountsRangeCache = context.Resolve<IGetItemsInRange<Subaccount>>();
            _branchesRangeCache = context.Resolve<IGetItemsInRange<Branch>>();
            _accountClassesRangeCache = context.Resolve<IGetItemsInRange<AccountClass>>();
            _ledgersRangeCache = context.Resolve<IGetItemsInRange<Ledger>>();
            _drillDownDataCollector = drilldownDataCollector;
            _financialPeriodComparer = financialPeriodComparer;
            _getFinancialPeriodsWithinInterval = getFinancialPeriodsWithinInterval;
            _getFinancialPeriodYear = getFinancialPeriodYear;
            _financialPeriodFormatter = financialPeriodFormatter;
            _financialPeriodHelper = financialPeriodHelper;
            _parameterValueToDateTimeOrString = parameterValueToDateTimeOrString;
            _filterAndMarkAccountsForSubtractionByClass = filterAndMarkAccountsForSubtractionByClass;
            _ensureArgumentSpecified = ensureArgumentSpecified;
            _isArgumentMissing = isArgumentMissing;
            _coerceExcelParameterValueToEnumService = coerceExcelParameterValueToEnumService;
            _ensureFinancialPeriodExists = ensureFinancialPeriodExists;
        }

        /// <summary>
        /// Expands a company range into the branch codes of all matching companies as one range
        /// string. The company cache is warmed before the range is read. When nothing matches, it
        /// returns an empty string if the workbook ignores unmatched ranges and throws otherwise.
        /// </summary>
        public async Task<string> GetBranchList(WorkbookOptions workbookOptions, string company)
        {
            await _companies.WarmupAsync();
            var companies = await _companiesRangeCache.GetItemsInRange(company);
            if (!companies.Any())
            {
                if (!workbookOptions.IgnoreNoMatchRange)
                {
                    throw new ArgumentException(string.Format(Resources.NoEntityMatchesRange, company));
                }

                return string.Empty;
            }

            // Each branch inherits its company's subtraction mark and loses trailing spaces. No
            // duplicates are removed, so a branch under two matched companies is listed twice.
            return OutputAccountCDList(companies.SelectMany(company => company.Value.Select(branch => (branch.BranchCD.TrimEnd(), company.ShouldSubtract))));
        }

        /// <summary>
        /// Same shape as GetBranchList, but it first requires a consolidation account code and
        /// expands the matching consolidation groups into their account codes.
        /// </summary>
        public async Task<string> GetConsolAccountList(WorkbookOptions workbookOptions, string consolAccount)
        {
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(consolAccount, Resources.FunctionArgumentConsolAccountCode));
            await _accountConsol.WarmupAsync();
            var accConsols = await _accountsConsolRangeCache.GetItemsInRange(consolAccount);
            if (!accConsols.Any())
            {
                if (!workbookOptions.IgnoreNoMatchRange)
                {
                    throw new ArgumentException(string.Format(Resources.ConsolAccountNotFound, consolAccount));
                }

                return string.Empty;
            }

            // Account codes are used untrimmed, and each carries the subtraction mark of its
            // consolidation group.
            return OutputAccountCDList(accConsols.SelectMany(ar => ar.Value.Select(a => (a.AccountCD, ar.ShouldSubtract))));
        }

        /// <summary>
        /// Sorts by code, prefixes subtracted items with the subtraction character and joins
        /// everything with the union character. For (B, false) and (A, true) the result is the
        /// subtraction character, A, the union character, then B. Aggregate has no seed, so it
        /// needs at least one item; both callers return early when no range item matched.
        /// </summary>
        private string OutputAccountCDList(IEnumerable<(string account, bool substract)> items)
        {
            return items
                .OrderBy(a => a.account)
                .Select(a => a.substract
                    ? RangeConstants.RangeSubstractionChar.ToString() + a.account
                    : a.account)
                .Aggregate((a, b) => a + RangeConstants.RangeUnionChar.ToString() + b);
        }

        /// <summary>
        /// Returns one amount of the chosen balance type, summed over every matched ledger,
        /// account, subaccount and branch between From and To. From and To must both be period
        /// strings or both be dates. The two kinds take separate branches that warm different parts
        /// of the history cache.
        /// </summary>
        public async Task<decimal> GetAccountBalanceAsync(WorkbookOptions options, BalanceType balanceType, AccountBalanceArguments args)
        {
            // Ledger is required, PostStatus falls back to Posted when omitted, and at least one
            // of Account or AccountClass must be given.
            _ensureArgumentSpecified.EnsureSpecified(FunctionArgument.Create(args.Ledger, Resources.FunctionArgumentLedger));
            IFunctionArgument<PostStatus> postStatus = _coerceExcelParameterValueToEnumService.CoerceToEnumWithDefault(args.PostStatus, PostStatus.Posted);
            if (_isArgumentMissing.IsMissing(args.Account) && _isArgumentMissing.IsMissing(args.AccountClass))
            {
                throw new ArgumentException(Resources.NoAccountOrAccountClass);
            }

            // An unmatched ledger range throws here unless IgnoreNoMatchRange is set; otherwise
            // the list is just empty.
            var ledgers = await GetRangeItems(args.Ledger, _ledgersRangeCache, Resources.NoMatchedLedger);
            IEnumerable<RangeItem<AccountClass>> accountClasses = null;
            // accountClasses stays null when no class is given, and the filter step below receives
            // that null as is.
            if (!_isArgumentMissing.IsMissing(args.AccountClass))
            {
                accountClasses = await GetRangeItems(args.AccountClass, _accountClassesRangeCache, Resources.NoMatchedAccountClass);
            }

            // For a class-only query whose class range matched nothing under IgnoreNoMatchRange,
            // the result is zero without looking at dates. When AccountClass is missing,
            // accountClasses is null, null == false is false, and the shortcut is skipped.
            if (_isArgumentMissing.IsMissing(args.Account) && accountClasses?.Any() == false && options.IgnoreNoMatchRange)
            {
                return decimal.Zero;
            }

            // Each bound becomes either a DateTime or a string. Which type it becomes decides the
            // branch taken below.
            IFunctionArgument<object> fromDateOrPeriod = _parameterValueToDateTimeOrString.CoerceToDateTimeOrString(args.From);
            IFunctionArgument<object> toDateOrPeriod = _parameterValueToDateTimeOrString.CoerceToDateTimeOrString(args.To);
            _ensureArgumentSpecified.EnsureSpecified(fromDateOrPeriod);
            _ensureArgumentSpecified.EnsureSpecified(toDateOrPeriod);

            // Accounts are looked up even when Account is missing, then narrowed by class and
            // marked for subtraction by the filter service.
            var accounts = await _accountsRangeCache.GetItemsInRange(args.Account);
            accounts = _filterAndMarkAccountsForSubtractionByClass.FilterAndMarkForSubtractionIfNeeded(accounts, accountClasses);

            // An empty account list throws only for an account-only query. With a class given, an
            // empty list just leaves nothing to sum, so the result is zero.
            if (!options.IgnoreNoMatchRange && !accounts.Any() && _isArgumentMissing.IsMissing(args.AccountClass))
            {
                throw new ArgumentException(string.Format(Resources.NoMatchedAccount, args.Account));
            }

            var subaccounts = await GetRangeItems(args.Subaccount, _subaccountsRangeCache, Resources.NoMatchedSubAccount);
            var branches = await GetRangeItems(args.Branch, _branchesRangeCache, Resources.NoMatchedBranch);

            // Year-to-date net income accounts can't report unposted amounts. PostStatus is tested
            // as flags, so any value that includes Unposted is refused. The message names the
            // first such account.
            if (accounts.Any(a => a.Value.IsYtdNetIncAccountID) && postStatus.Value.HasFlag(PostStatus.Unposted))
            {
                throw new ArgumentException(string.Format(Resources.UnpostedBalanceNotSupportedForNetIncome, accounts.First(a => a.Value.IsYtdNetIncAccountID).Value.AccountCD));
            }

            if (fromDateOrPeriod.Value is string fromFinPeriod && toDateOrPeriod.Value is string toFinPeriod)
            {
                // Both periods are checked concurrently before their strings are parsed.
                await Task.WhenAll(_ensureFinancialPeriodExists.EnsureExistsAsync(fromFinPeriod), _ensureFinancialPeriodExists.EnsureExistsAsync(toFinPeriod));
                // Period strings are two month digits, then the year, with or without a dash
                // between them ("03-2024" or "032024", as the period lookup accepts both).
                var fromFinYear = int.Parse(fromFinPeriod.Replace("-", "").Substring(2));
                var toFinYear = int.Parse(toFinPeriod.Replace("-", "").Substring(2));
                var fromFinPeriodMonth = int.Parse(fromFinPeriod.Substring(0, 2));
                var toFinPeriodMonth = int.Parse(toFinPeriod.Substring(0, 2));
                // Compares year*100+month: 11-2023 gives 202311 and 02-2024 gives 202402, which is
                // accepted, while the reverse throws. Equal periods pass.
                if (fromFinYear * 100 + fromFinPeriodMonth > toFinYear * 100 + toFinPeriodMonth)
                {
                    throw new ArgumentException(Resources.FromShouldBeBeforeToException);
                }

                // One year warmup runs per ledger and per year from the From year to the To year
                // inclusive; two ledgers over 2023..2024 start four. Tasks are created in
                // ledger-then-year order and awaited together.
                await Task.WhenAll(ledgers.SelectMany(
                    ledger => Enumerable.Range(fromFinYear, toFinYear - fromFinYear + 1),
                    (ledger, year) => (ledger, year))
                    .OrderBy(a => a.ledger.Value.LedgerID)
                    .ThenBy(a => a.year)
                    .Select(x => _glHistory.WarmupByFinancialYear(x.ledger.Value.LedgerID, x.year)));

                // Unposted history is warmed per ledger only when the status includes Unposted.
                if (postStatus.Value.HasFlag(PostStatus.Unposted))
                {
                    await Task.WhenAll(ledgers.Select(x => _glHistory.WarmupUnpostedByPeriod(x.Value.LedgerID)));
                }

                // Period points leave Date null. Comparisons against a null date are false, so the
                // date clipping in CalculateBalance removes no transactions.
                var fromPeriodPoint = new PeriodPoint
                {
                    Period = await _finPeriods.GetAsync(fromFinPeriod),
                };
                var toPeriodPoint = new PeriodPoint
                {
                    Period = await _finPeriods.GetAsync(toFinPeriod),
                };

                return await CalculateBalance(options, balanceType, ledgers, accounts, subaccounts, branches, fromPeriodPoint, toPeriodPoint, postStatus.Value);
            }
            else if (fromDateOrPeriod.Value is DateTime fromTranDate && toDateOrPeriod.Value is DateTime toTranDate)
            {
                // Only a To date earlier than From throws; equal dates pass.
                if (toTranDate < fromTranDate)
                {
                    throw new ArgumentException(Resources.FromShouldBeBeforeToException);
                }

                // The period string from GetFinPeriodByDate is read with a four-digit year
                // starting at offset 3, as in 03-2024.
                var fromFinYear = int.Parse((await _financialPeriodHelper.GetFinPeriodByDate(fromTranDate)).Substring(3, 4));
                var toFinYear = int.Parse((await _financialPeriodHelper.GetFinPeriodByDate(toTranDate)).Substring(3, 4));

                // Net income accounts are refused for date bounds whatever the post status.
                if (accounts.Any(a => a.Value.IsYtdNetIncAccountID))
                {
                    throw new ArgumentException(string.Format(Resources.ByDateBalanceNotSupportedForNetIncome, accounts.First(a => a.Value.IsYtdNetIncAccountID).Value.AccountCD));
                }

                // Each ledger and year pair gets both the year warmup and the by-date warmup, two
                // tasks per pair, all awaited together.
                await Task.WhenAll(ledgers
                    .SelectMany(
                        ledger => Enumerable.Range(fromFinYear, toFinYear - fromFinYear + 1),
                        (ledger, year) => (ledger, year))
                    .OrderBy(a => a.ledger.Value.LedgerID)
                    .ThenBy(a => a.year)
                    .SelectMany(x => new[] { _glHistory.WarmupByFinancialYear(x.ledger.Value.LedgerID, x.year), _glHistory.WarmupByFinancialYearAndDate(x.ledger.Value.LedgerID, x.year), }));

                // With Unposted included, each ledger warms unposted history both by period and by
                // date.
                if (postStatus.Value.HasFlag(PostStatus.Unposted))
                {
                    await Task.WhenAll(ledgers.SelectMany(x => new[] { _glHistory.WarmupUnpostedByPeriod(x.Value.LedgerID), _glHistory.WarmupUnpostedByDate(x.Value.LedgerID) }));
                }

                // Date points carry the date and the financial period that contains it.
                // GetFinPeriodByDate is called again here for each bound.
                var fromPeriodPoint = new PeriodPoint
                {
                    Date = fromTranDate,
                    Period = await _finPeriods.GetAsync(await _financialPeriodHelper.GetFinPeriodByDate(fromTranDate))
                };
                var toPeriodPoint = new PeriodPoint
                {
                    Date = toTranDate,
                    Period = await _finPeriods.GetAsync(await _financialPeriodHelper.GetFinPeriodByDate(toTranDate))
                };

                return await CalculateBalance(options, balanceType, ledgers, accounts, subaccounts, branches, fromPeriodPoint, toPeriodPoint, postStatus.Value);
            }
            // Reached when one bound coerced to a date and the other to a string.
            throw new ArgumentException("From and To should be of the same type (Date or Period)");

            // Local helper used for ledgers, classes, subaccounts and branches. It reads options
            // from the enclosing method and throws the given message, formatted with the range,
            // when nothing matches and unmatched ranges aren't ignored.
            async Task<IEnumerable<RangeItem<T>>> GetRangeItems<T>(string range, IGetItemsInRange<T> cache, string noMatchedFormat)
            {
                var items = await cache.GetItemsInRange(range);
                if (items.Any() == false && !options.IgnoreNoMatchRange)
                {
                    throw new ArgumentException(string.Format(noMatchedFormat, range));
                }

                return items;
            }
        }

        /// <summary>
        /// Calls task for each ledger, account, subaccount and branch combination the cache's
        /// segment index allows. An account without the key (ledger, 0, account, 0) skips all its
        /// subaccounts and branches. A subaccount without (ledger, 0, account, subaccount) skips
        /// its branches. Branches are never pruned. Each callback is awaited before the next
        /// starts, so callbacks that update a shared total or set never overlap.
        /// </summary>
        private async Task IterateHistoryKeyCombinations(IEnumerable<RangeItem<Ledger>> ledgers, IEnumerable<RangeItem<Account>> accounts, IEnumerable<RangeItem<Subaccount>> subaccounts, IEnumerable<RangeItem<Branch>> branches, Func<RangeItem<Ledger>, RangeItem<Account>, RangeItem<Subaccount>, RangeItem<Branch>, Task> task)
        {
            foreach (var ledger in ledgers)
            {
                foreach (var account in accounts)
                {
                    // GLHistoryKey arguments are ledger, branch, account, subaccount, matching the
                    // record lookups in the callers.
                    if (!_glHistory.HistorySegments.Contains(new GLHistoryKey(ledger.Value.LedgerID, 0, account.Value.AccountID, 0)))
                    {
                        continue;
                    }

                    foreach (var subaccount in subaccounts)
                    {
                        if (!_glHistory.HistorySegments.Contains(new GLHistoryKey(ledger.Value.LedgerID, 0, account.Value.AccountID, subaccount.Value.SubaccountID)))
                        {
                            continue;
                        }

                        foreach (var branch in branches)
                        {
                            await task(ledger, account, subaccount, branch);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums amounts over every history record selected for each existing combination. Records
        /// in the first and last period are clipped to the From and To dates when by-date
        /// transactions exist. Each qualifying record is reported to the drilldown collector when
        /// it is active.
        /// </summary>
        private async Task<decimal> CalculateBalance(WorkbookOptions options, BalanceType balanceType, IEnumerable<RangeItem<Ledger>> ledgers, IEnumerable<RangeItem<Account>> accounts, IEnumerable<RangeItem<Subaccount>> subaccounts, IEnumerable<RangeItem<Branch>> branches, PeriodPoint from, PeriodPoint to, PostStatus postStatus)
        {
            // Updated from the callback without locking; the walk awaits callbacks one at a time.
            var totalAmount = 0M;
            await IterateHistoryKeyCombinations(ledgers, accounts, subaccounts, branches, async (ledger, account, subaccount, branch) =>
            {
                // A combination with no history in the cache returns null and adds nothing.
                var hist = await _glHistory.GetAsync(new GLHistoryKey(ledger.Value.LedgerID, branch.Value.BranchID, account.Value.AccountID, subaccount.Value.SubaccountID));
                if (hist == null)
                {
                    return;
                }

                // A subtraction mark on the account, subaccount or branch subtracts the amount.
                // Marks don't cancel, so an account and a branch that are both marked still
                // subtract once. The ledger's mark is not consulted.
                var invertSign = account.ShouldSubtract || subaccount.ShouldSubtract || branch.ShouldSubtract;
                (bool takeLast, var periodsForKey) = GetPeriodsForKey(hist.ByPeriod, balanceType, account.Value, from.Period.HistoryKey, to.Period.HistoryKey);
                foreach (var history in periodsForKey)
                {
                    var adjustedHistory = history;
                    DateTime? adjustedFromDate = null;
                    DateTime? adjustedToDate = null;
                    // Clipping happens only when the record has by-date data. A record in the From
                    // period drops transactions dated before From unless only the ending balance
                    // is asked for. A record in the To period drops transactions dated after To
                    // unless only the beginning balance is asked for. When From and To share a
                    // period, both steps run, the second on the first's clone, leaving only
                    // transactions dated From through To.
                    if (hist.ByDate != null)
                    {
                        if (balanceType != BalanceType.EndingBalance
                            && balanceType != BalanceType.CuryEndingBalance
                            && adjustedHistory.FinPeriodID == from.Period.FinPeriodID)
                        {
                            adjustedFromDate = from.Date;
                            adjustedHistory = CloneAndAdjustBeginningBalanceForDate(adjustedHistory, hist.ByDate, account.Value, from.Period.StartDate, from.Date);
                        }
                        if (balanceType != BalanceType.BeginningBalance
                            && balanceType != BalanceType.CuryBeginningBalance
                            && adjustedHistory.FinPeriodID == to.Period.FinPeriodID)
                        {
                            adjustedToDate = to.Date;
                            adjustedHistory = CloneAndAdjustEndingBalanceForDate(adjustedHistory, hist.ByDate, account.Value, to.Period.EndDate, to.Date);
                        }
                    }
                    // takeLast comes from the period selection and only affects beginning
                    // balances.
                    var amount = GetAmountFromGLHistory(balanceType, postStatus, options.AccountBalanceSign, account.Value, adjustedHistory, takeLast);
                    if (invertSign)
                    {
                        totalAmount -= amount;
                    }
                    else
                    {
                        totalAmount += amount;
                    }

                    // Drilldown rows get the adjusted record and the clip dates, which stay null
                    // when no clipping happened.
                    if (_drillDownDataCollector.IsActive && ShouldAddToDrillDown(from.Period.HistoryKey, to.Period.HistoryKey, postStatus, adjustedHistory))
                    {
                        _drillDownDataCollector.Collect(adjustedHistory.ToDrilldownRow(adjustedFromDate, adjustedToDate, from.Period, to.Period, postStatus, invertSign));
                    }
                }
            });
            return totalAmount;
        }

        /// <summary>
        /// Records whose fields are all zero are skipped, and any record with a non-zero YTD
        /// balance is kept. A record whose base and currency YTD balances for the status are both
        /// zero is kept only if its period lies within From..To.
        /// </summary>
        private bool ShouldAddToDrillDown(string fromPeriod, string toPeriod, PostStatus postStatus, GLHistory hist)
        {
            if (hist.IsAllZeros)
            {
                return false;
            }

            if (hist.GetFinYtdBalanceForPostStatus(postStatus) == decimal.Zero
                && hist.GetCuryFinYtdBalanceForPostStatus(postStatus) == decimal.Zero)
            {
                // Moves the first two characters to the end, so a six-character ID such as 032024
                // becomes 202403. It is then compared as a string against the From and To history
                // keys.
                var period = hist.FinPeriodID.Substring(2) + hist.FinPeriodID.Substring(0, 2);
                return string.Compare(period, fromPeriod) >= 0
                    && string.Compare(period, toPeriod) <= 0;
            }

            return true;
        }

        /// <summary>
        /// Selects the history records to use for one key. Beginning balances look from fromPeriod
        /// and may set takeLast, ending balances look up to toPeriod, and every other type takes
        /// the records between the two. Income, expense and YTD net income accounts are flagged to
        /// the period helper for both balance types. takeLast stays false outside the
        /// beginning-balance case.
        /// </summary>
        private (bool, IEnumerable<GLHistory>) GetPeriodsForKey(IDictionary<string, GLHistory> historyForKey, BalanceType balanceType, Account account, string fromPeriod, string toPeriod)
        {
            bool takeLast = false;
            IEnumerable<GLHistory> periodsToCalculate;
            // Account types are compared as exact, case-sensitive strings.
            bool isIncomeOrExpense = account.Type == "Expense" || account.Type == "Income";
            if (balanceType == BalanceType.BeginningBalance || balanceType == BalanceType.CuryBeginningBalance)
            {
                periodsToCalculate = FinancialPeriodHelper.GetPeriodsForBeginningBalanceAmount(fromPeriod, historyForKey, isIncomeOrExpense || account.IsYtdNetIncAccountID, out takeLast);
            } 
            else if (balanceType == BalanceType.EndingBalance || balanceType == BalanceType.CuryEndingBalance)
            {
                periodsToCalculate = FinancialPeriodHelper.GetPeriodsForEndingBalanceAmount(toPeriod, historyForKey, isIncomeOrExpense || account.IsYtdNetIncAccountID);
            }
            else
            {
                periodsToCalculate = FinancialPeriodHelper.GetPeriodsForRegularAmount(fromPeriod, toPeriod, historyForKey);
            }

            return (takeLast, periodsToCalculate);
        }

        /// <summary>
        /// Returns a copy of a From-period record as if the period began on fromDate. Each
        /// same-period transaction dated before fromDate leaves the period debit and credit totals
        /// (base and currency, posted and unposted) and moves into the beginning balance. For an
        /// asset with beginning balance 100 and an earlier debit 30 and credit 5, the copy shows
        /// 125, with 30 and 5 taken off the period totals. YTD balances are untouched.
        /// </summary>
        private GLHistory CloneAndAdjustBeginningBalanceForDate(GLHistory hist, IDictionary<(string finPeriod, DateTime date), GLTranByDatePosted> historyForKey, Account account, DateTime? periodStartDate, DateTime? fromDate)
        {
            // All edits go to the clone, never to hist.
            var copy = (GLHistory)hist.Clone();
            // Only transactions whose FinPeriodID matches the record count, because the dictionary
            // is keyed by period and date and can hold several periods.
            foreach (var transactionBeforeDate in historyForKey.Values.Where(h => h.TranDate < fromDate && h.FinPeriodID == hist.FinPeriodID))
            {
                copy.FinPtdCredit -= transactionBeforeDate.CreditAmt;
                copy.FinPtdCreditUnposted -= transactionBeforeDate.CreditAmtUnposted;
                copy.CuryFinPtdCredit -= transactionBeforeDate.CuryCreditAmt;
                copy.CuryFinPtdCreditUnposted -= transactionBeforeDate.CuryCreditAmtUnposted;
                copy.FinPtdDebit -= transactionBeforeDate.DebitAmt;
                copy.FinPtdDebitUnposted -= transactionBeforeDate.DebitAmtUnposted;
                copy.CuryFinPtdDebit -= transactionBeforeDate.CuryDebitAmt;
                copy.CuryFinPtdDebitUnposted -= transactionBeforeDate.CuryDebitAmtUnposted;
                // Asset and expense accounts grow with debits. Every other type string, unknown
                // ones included, takes the credit-minus-debit branch.
                if (account.Type == "Asset" || account.Type == "Expense")
                {
                    copy.FinBegBalance += transactionBeforeDate.DebitAmt - transactionBeforeDate.CreditAmt;
                    copy.FinBegBalanceUnposted += transactionBeforeDate.DebitAmtUnposted - transactionBeforeDate.CreditAmtUnposted;
                    copy.CuryFinBegBalance += transactionBeforeDate.CuryDebitAmt - transactionBeforeDate.CuryCreditAmt;
                    copy.CuryFinBegBalanceUnposted += transactionBeforeDate.CuryDebitAmtUnposted - transactionBeforeDate.CuryCreditAmtUnposted;
                }
                else
                {
                    copy.FinBegBalance += transactionBeforeDate.CreditAmt - transactionBeforeDate.DebitAmt;
                    copy.FinBegBalanceUnposted += transactionBeforeDate.CreditAmtUnposted - transactionBeforeDate.DebitAmtUnposted;
                    copy.CuryFinBegBalance += transactionBeforeDate.CuryCreditAmt - transactionBeforeDate.CuryDebitAmt;
                    copy.CuryFinBegBalanceUnposted += transactionBeforeDate.CuryCreditAmtUnposted - transactionBeforeDate.CuryDebitAmtUnposted;
                }
            }

            return copy;
        }

        /// <summary>
        /// Mirror of the beginning adjustment for the To period. Transactions dated after toDate
        /// leave the period totals and are taken back out of the YTD balances, so an asset with YTD
        /// 200 and a later debit of 20 ends at 180. Beginning balances stay as they were, and a
        /// null toDate removes nothing.
        /// </summary>
        private GLHistory CloneAndAdjustEndingBalanceForDate(GLHistory hist, IDictionary<(string finPeriod, DateTime date), GLTranByDatePosted> historyForKey, Account account, DateTime periodEndDate, DateTime? toDate)
        {
            var copy = (GLHistory)hist.Clone();
            foreach (var transactionAfterDate in historyForKey.Values.Where(h => h.TranDate > toDate && h.FinPeriodID == hist.FinPeriodID))
            {
                copy.FinPtdCredit -= transactionAfterDate.CreditAmt;
                copy.FinPtdCreditUnposted -= transactionAfterDate.CreditAmtUnposted;
                copy.CuryFinPtdCredit -= transactionAfterDate.CuryCreditAmt;
                copy.CuryFinPtdCreditUnposted -= transactionAfterDate.CuryCreditAmtUnposted;
                copy.FinPtdDebit -= transactionAfterDate.DebitAmt;
                copy.FinPtdDebitUnposted -= transactionAfterDate.DebitAmtUnposted;
                copy.CuryFinPtdDebit -= transactionAfterDate.CuryDebitAmt;
                copy.CuryFinPtdDebitUnposted -= transactionAfterDate.CuryDebitAmtUnposted;
                // Same sign rule as the beginning adjustment, here subtracted from the YTD
                // balances.
                if (account.Type == "Asset" || account.Type == "Expense")
                {
                    copy.FinYtdBalance -= transactionAfterDate.DebitAmt - transactionAfterDate.CreditAmt;
                    copy.FinYtdBalanceUnposted -= transactionAfterDate.DebitAmtUnposted - transactionAfterDate.CreditAmtUnposted;
                    copy.CuryFinYtdBalance -= transactionAfterDate.CuryDebitAmt - transactionAfterDate.CuryCreditAmt;
                    copy.CuryFinYtdBalanceUnposted -= transactionAfterDate.CuryDebitAmtUnposted - transactionAfterDate.CuryCreditAmtUnposted;
                }
                else
                {
                    copy.FinYtdBalance -= transactionAfterDate.CreditAmt - transactionAfterDate.DebitAmt;
                    copy.FinYtdBalanceUnposted -= transactionAfterDate.CreditAmtUnposted - transactionAfterDate.DebitAmtUnposted;
                    copy.CuryFinYtdBalance -= transactionAfterDate.CuryCreditAmt - transactionAfterDate.CuryDebitAmt;
                    copy.CuryFinYtdBalanceUnposted -= transactionAfterDate.CuryCreditAmtUnposted - transactionAfterDate.CuryDebitAmtUnposted;
                }
            }

            return copy;
        }

        /// <summary>
        /// Maps a balance type to one figure of a record for the given post status. Debit and
        /// credit types return raw totals. Turnover is debit minus credit for asset and expense
        /// accounts or under Reversed sign, otherwise credit minus debit. A liability with debit 10
        /// and credit 40 gives 30, or -30 when Reversed. Balance types are scaled by
        /// GetBalanceMultiplier, and unlisted types throw.
        /// </summary>
        private static decimal GetAmountFromGLHistory(BalanceType balanceType, PostStatus postStatus, BalanceSign balanceSign, Account account, GLHistory hist, bool takeLast)
        {
            switch (balanceType)
            {
                case BalanceType.CuryTurnover:
                    if (account.Type == "Asset" || account.Type == "Expense" || balanceSign == BalanceSign.Reversed)
                    {
                        return hist.GetCuryFinPtdDebitForPostStatus(postStatus) - hist.GetCuryFinPtdCreditForPostStatus(postStatus);
                    }
                    else
                    {
                        return hist.GetCuryFinPtdCreditForPostStatus(postStatus) - hist.GetCuryFinPtdDebitForPostStatus(postStatus);
                    }
                case BalanceType.Credit:
                    return hist.GetFinPtdCreditForPostStatus(postStatus);
                case BalanceType.CuryCredit:
                    return hist.GetCuryFinPtdCreditForPostStatus(postStatus);
                case BalanceType.Debit:
                    return hist.GetFinPtdDebitForPostStatus(postStatus);
                case BalanceType.CuryDebit:
                    return hist.GetCuryFinPtdDebitForPostStatus(postStatus);
                // When takeLast is set, the record's YTD balance stands in for the beginning
                // balance; otherwise its own beginning balance is used.
                case BalanceType.BeginningBalance:
                    return (takeLast ? hist.GetFinYtdBalanceForPostStatus(postStatus) : hist.GetFinBegBalanceForPostStatus(postStatus)) * GetBalanceMultiplier(balanceSign, account);
                case BalanceType.CuryBeginningBalance:
                    return (takeLast ? hist.GetCuryFinYtdBalanceForPostStatus(postStatus) : hist.GetCuryFinBegBalanceForPostStatus(postStatus)) * GetBalanceMultiplier(balanceSign, account);
                case BalanceType.EndingBalance:
                    return hist.GetFinYtdBalanceForPostStatus(postStatus) * GetBalanceMultiplier(balanceSign, account);
                case BalanceType.CuryEndingBalance:
                    return hist.GetCuryFinYtdBalanceForPostStatus(postStatus) * GetBalanceMultiplier(balanceSign, account);
                case BalanceType.Turnover:
                    if (account.Type == "Asset" || account.Type == "Expense" || balanceSign == BalanceSign.Reversed)
                    {
                        return hist.GetFinPtdDebitForPostStatus(postStatus) - hist.GetFinPtdCreditForPostStatus(postStatus);
                    }
                    else
                    {
                        return hist.GetFinPtdCreditForPostStatus(postStatus) - hist.GetFinPtdDebitForPostStatus(postStatus);
                    }
                default:
                    throw new ArgumentException(string.Format(Resources.UnsupportedAmountType, balanceType));
            }
        }

        /// <summary>
        /// Returns -1 only for liability and income accounts under Reversed sign, and 1 in every
        /// other case. A reversed liability with YTD 500 reports -500, while an asset's balance
        /// keeps its sign.
        /// </summary>
        private static decimal GetBalanceMultiplier(BalanceSign balanceSign, Account account)
        {
            return account.Type == "Liability" || account.Type == "Income" ?
                balanceSign == BalanceSign.Reversed ? -1 : 1 :
                1;
        }

        /// <summary>
        /// Returns the ledger, branch, account and subaccount codes of each combination with a
        /// non-zero posted beginning balance, debit, credit or ending balance in the period
        /// interval. Unmatched ranges give empty lists rather than errors, so the result can be
        /// empty. No date clipping or unposted figures are involved here.
        /// </summary>
        async Task<ISet<(string ledger, string branch, string account, string subaccount)>> IGetHistoryCombinationsWithActivityOrBalanceInPeriodInterval.GetAsync(string ledgerRange, string branchRange, string accountRange, string subaccountRange, string startPeriodInclusive, string endPeriodInclusive, bool includeInactive)
        {
            // Both bounds are converted from OrdinalDashYear to YearOrdinal form, the form
            // GetPeriodsForKey compares against history keys.
            var startPeriodInclusiveYearOrdinal = _financialPeriodFormatter.Reformat(startPeriodInclusive, FinancialPeriodFormat.OrdinalDashYear, FinancialPeriodFormat.YearOrdinal);
            var endPeriodInclusiveYearOrdinal = _financialPeriodFormatter.Reformat(endPeriodInclusive, FinancialPeriodFormat.OrdinalDashYear, FinancialPeriodFormat.YearOrdinal);
            (IEnumerable<RangeItem<Ledger>> allLedgers, IEnumerable<RangeItem<Branch>> allBranches, IEnumerable<RangeItem<Account>> allAccounts, IEnumerable<RangeItem<Subaccount>> allSubaccounts) = await ParallelTaskExtensions.WhenAll(
                    _ledgersRangeCache.GetItemsInRange(ledgerRange),
                    _branchesRangeCache.GetItemsInRange(branchRange),
                    _accountsRangeCache.GetItemsInRange(accountRange),
                    _subaccountsRangeCache.GetItemsInRange(subaccountRange));

            // Inactive branches, accounts and subaccounts drop out unless includeInactive is set;
            // ledgers are never filtered.
            if (!includeInactive)
            {
                allBranches = allBranches.Where(branch => branch.Value.Active);
                allAccounts = allAccounts.Where(account => account.Value.Active);
                allSubaccounts = allSubaccounts.Where(subaccount => subaccount.Value.Active);
            }
            // Only the distinct financial years in the interval drive the warmup, so periods
            // spanning 2023 and 2024 give two years.
            IEnumerable<string> finPeriodsInRange = await _getFinancialPeriodsWithinInterval.GetFinancialPeriodsInRangeAsync(startPeriodInclusive, endPeriodInclusive);
            IEnumerable<int> financialYears = finPeriodsInRange.Select(period => _getFinancialPeriodYear.GetFinancialPeriodYear(period)).Distinct();

            // Warmup segment history by financial year for all ledgers found in scope
            await Task.WhenAll(allLedgers.SelectMany(ledger => financialYears, (ledger, financialYear) => (ledger, financialYear)).Distinct().Select((tuple) => _glHistory.WarmupByFinancialYear(tuple.ledger.Value.LedgerID, tuple.financialYear)));

            // Filled by the walk's callbacks, which run one at a time. Set semantics drop a
            // repeated code tuple.
            var includedInRangeCombinations = new HashSet<(string ledger, string branch, string account, string subaccount)>();

            await IterateHistoryKeyCombinations(allLedgers, allAccounts, allSubaccounts, allBranches, async (ledger, account, subaccount, branch) =>
            {
                var isAnyRelevantAmountNonZero = false;

                // A combination with no cached history leaves the flag false and is not added.
                var hist = await _glHistory.GetAsync(new GLHistoryKey(ledger.Value.LedgerID, branch.Value.BranchID, account.Value.AccountID, subaccount.Value.SubaccountID));
                if (hist != null)
                {
                    // The four types are tried in order, and the loop stops at the first record
                    // with a non-zero amount. Normal sign is used throughout, so the sign option
                    // can't change the outcome.
                    var balanceTypes = new[] { BalanceType.BeginningBalance, BalanceType.Debit, BalanceType.Credit, BalanceType.EndingBalance };
                    foreach (var balanceType in balanceTypes)
                    {
                        // only posted amounts are considered
                        // this is because amounts set to Hold could be forgotten
                        const PostStatus postStatus = PostStatus.Posted;
                        (bool takeLast, var periodsToCalculate) = GetPeriodsForKey(hist.ByPeriod, balanceType, account.Value, startPeriodInclusiveYearOrdinal, endPeriodInclusiveYearOrdinal);

                        // in this check it is assumed that if a value is 0, it is also zero from the database
                        if (periodsToCalculate != null && periodsToCalculate.Any(historyRecord => GetAmountFromGLHistory(balanceType, postStatus, BalanceSign.Normal, account.Value, historyRecord, takeLast) != decimal.Zero))
                        {
                            isAnyRelevantAmountNonZero = true;
                            break;
                        }
                    }
                }

                if (isAnyRelevantAmountNonZero)
                {
                    // Codes are stored as the lookups return them; branch codes aren't trimmed
                    // here, unlike in GetBranchList.
                    includedInRangeCombinations.Add((ledger.Value.LedgerCD, branch.Value.BranchCD, account.Value.AccountCD, subaccount.Value.SubaccountCD));
                }
            });

            return includedInRangeCombinations;
        }
    }
}
