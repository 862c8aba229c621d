/*
 * Computes one project-management balance for a spreadsheet function. It resolves each range
 * argument (project, task, account group, cost code, inventory item and, for history, branch) to
 * matching items, picks one of three data sources from the balance type, and sums the matching
 * rows. GetProjectBalanceAsync validates the arguments and warms the lookup caches and the
 * per-project data cache. It then hands off to CalculateBudgetBalance, CalculateForecastBalance or
 * CalculateHistoryBalance, which walk the dimensions as nested loops and skip subtrees whose
 * partial key is not in HistorySegments. Each row is added or subtracted according to its range
 * items' ShouldSubtract flags and is passed to the drill-down collector while that collector is
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Data;
using Talbevia.Reports.Drilldown;
using Talbevia.Reports.FinancialPeriods;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Ranges;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports
{
    /// <summary>
    /// Keeps no per-call state in fields: every field is assigned once in the constructor. The
    /// result therefore depends only on the injected caches and the arguments passed to each call.
    /// </summary>
    internal class PMHelper
    {
        /// <summary>
        /// Per-project data caches, one for each calculation path. Each is warmed with
        /// Warmup(projectID) for every matched project before its Calculate method reads it through
        /// HistorySegments and GetAsync.
        /// </summary>
        private readonly PMHistoryCache _pmHistory;
        private readonly PMBudgetCache _pmBudget;
        private readonly PMForecastDetailCache _pmForecastDetail;
        /// <summary>
        /// Lookup caches. Each is warmed with WarmupAsync right before its range resolver below is
        /// queried; _finPeriods is warmed just before the period existence checks.
        /// </summary>
        private readonly ICache<string, FinPeriod> _finPeriods;
        private readonly ICache<string, Project> _projects;
        private readonly ICache<string, ProjectTaskCode> _projectTaskCodes;
        private readonly ICache<string, AccountGroup> _accountGroups;
        private readonly ICache<string, CostCode> _costCodes;
        private readonly ICache<string, InventoryItem> _inventoryItems;
        private readonly ICache<string, Branch> _branches;

        /// <summary>
        /// Turn a range argument string into RangeItem values. Each value carries the matched item
        /// and a ShouldSubtract flag that decides the sign of that item's rows in the total.
        /// </summary>
        private readonly IGetItemsInRange<Project> _projectsRangeCache;
        private readonly IGetItemsInRange<ProjectTaskCode> _projectTasksCodesRangeCache;
        private readonly IGetItemsInRange<AccountGroup> _accountGroupsRangeCache;
        private readonly IGetItemsInRange<CostCode> _costCodesRangeCache;
        private readonly IGetItemsInRange<InventoryItem> _inventoryItemsRangeCache;
        private readonly IGetItemsInRange<Branch> _branchRangeCache;

        /// <summary>
        /// Given one row for each value summed, but only while IsActive is true, so every call site
        /// checks the flag before building the row.
        /// </summary>
        private readonly IDrilldownDataCollector _drillDownDataCollector;

        /// <summary>
        /// _ensureArgumentSpecified is used only for the project argument, while periods go through
        /// the static EnsureSpecified. _ensureFinancialPeriodExists runs only on the history path.
        /// </summary>
        private readonly IEnsureArgumentSpecified _ensureArgumentSpecified;
        private readonly IEnsureFinancialPeriodExists _ensureFinancialPeriodExists;


        /// <summary>
        /// Stores each dependency exactly as given, with no null checks. A null dependency shows up
        /// only when a method that uses it runs.
        /// </summary>
        public PMHelper(PMHistoryCache pmHistory,
            PMBudgetCache pmBudget,
            PMForecastDetailCache pmForecastDetail,

            ICache<string, FinPeriod> finPeriods,
            ICache<string, Project> projects,
            ICache<string, ProjectTaskCode> projectTaskCodes,
            ICache<string, AccountGroup> accountGroups,
            ICache<string, CostCode> costCodes,
            ICache<string, InventoryItem> inventoryItems,
            ICache<string, Branch> branches,

            IGetItemsInRange<Project> projectsRangeCache,
            IGetItemsInRange<ProjectTaskCode> projectTasksCodesRangeCache,
            IGetItemsInRange<AccountGroup> accountGroupsRangeCache,
            IGetItemsInRange<CostCode> costCodesRangeCache,
            IGetItemsInRange<InventoryItem> inventoryItemsRangeCache,
            IGetItemsInRange<Branch> branchRangeCache,

            IDrilldownDataCollector drilldownDataCollector,

            IEnsureArgumentSpecified ensureArgumentSpecified,
            IEnsureFinancialPeriodExists ensureFinancialPeriodExists)
        {
            _pmHistory = pmHistory;
            _pmBudget = pmBudget;
            _pmForecastDetail = pmForecastDetail;

            _finPeriods = finPeriods;
            _projects = projects;
            _projectTaskCodes = projectTaskCodes;
            _accountGroups = accountGroups;
            _costCodes = costCodes;
            _inventoryItems = inventoryItems;
            _branches = branches;

            _projectsRangeCache = projectsRangeCache;
            _projectTasksCodesRangeCache = projectTasksCodesRangeCache;
            _accountGroupsRangeCache = accountGroupsRangeCache;
            _costCodesRangeCache = costCodesRangeCache;
            _inventoryItemsRangeCache = inventoryItemsRangeCache;
            _branchRangeCache = branchRangeCache;

            _drillDownDataCollector = drilldownDataCollector;

            _ensureArgumentSpecified = ensureArgumentSpecified;
            _ensureFinancialPeriodExists = ensureFinancialPeriodExists;
        }

        /// <summary>
        /// Validates and resolves the arguments, then chooses the data source from balanceType. The
        /// arguments object is changed in place: on the forecast and history paths FromPeriod and
        /// ToPeriod are overwritten with their reordered form. Passing the same object a second
        /// time would therefore reorder values that are already reordered. A range that matches
        /// nothing throws ArgumentException unless options.IgnoreNoMatchRange is set. In that case
        /// the empty set makes the loops add nothing, and the result for that dimension is 0.
        /// </summary>
        public async Task<decimal> GetProjectBalanceAsync(WorkbookOptions options, BalanceType balanceType, ProjectBalanceArguments arguments)
        {
            // Only the project must be given. The other range arguments go to their resolvers as
            // they are, whatever each resolver does with an empty value.
            _ensureArgumentSpecified.EnsureSpecified(
                FunctionArgument.Create(arguments.Project, Resources.FunctionArgumentProject));

            // Warm-then-resolve: the lookup cache is awaited before its resolver is queried, and
            // the same order repeats for every dimension below.
            await _projects.WarmupAsync();
            IEnumerable<RangeItem<Project>> projects = await _projectsRangeCache.GetItemsInRange(arguments.Project);
            // Stops before any other dimension is resolved, so a bad project never causes task or
            // account group lookups.
            if (!projects.Any() && !options.IgnoreNoMatchRange)
            {
                throw new ArgumentException(string.Format(Resources.NoMatchedProject, arguments.Project));
            }

            await _projectTaskCodes.WarmupAsync();
            IEnumerable<RangeItem<ProjectTaskCode>> allProjectTaskCodes = await _projectTasksCodesRangeCache.GetItemsInRange(arguments.Task);
            // Keeps task codes, not task IDs. The loops later match each project's own tasks by
            // TaskCD, so a code matched anywhere also selects tasks with that code in every other
            // matched project. The HashSet also merges duplicate codes.
            HashSet<string> distinctTaskCodes = new HashSet<string>(allProjectTaskCodes.Select(pt => pt.Value.TaskCD));
            // The distinct count is zero exactly when the resolver returned no items, so this
            // check matches the Any() checks used for the other dimensions.
            if (distinctTaskCodes.Count == 0 && !options.IgnoreNoMatchRange)
            {
                throw new ArgumentException(string.Format(Resources.NoMatchedProjectTask, arguments.Task));
            }

            await _accountGroups.WarmupAsync();
            IEnumerable<RangeItem<AccountGroup>> accountGroups = await _accountGroupsRangeCache.GetItemsInRange(arguments.AccountGroup);
            // Account groups, cost codes and inventory items follow the same pattern, each with
            // its own no-match message.
            if (!accountGroups.Any() && !options.IgnoreNoMatchRange)
            {
                throw new ArgumentException(string.Format(Resources.NoMatchedAccountGroup, arguments.AccountGroup));
            }

            await _costCodes.WarmupAsync();
            IEnumerable<RangeItem<CostCode>> costCodes = await _costCodesRangeCache.GetItemsInRange(arguments.CostCode);
            if (!costCodes.Any() && !options.IgnoreNoMatchRange)
            {
                throw new ArgumentException(string.Format(Resources.NoMatchedCostCode, arguments.CostCode));
            }

            await _inventoryItems.WarmupAsync();
            IEnumerable<RangeItem<InventoryItem>> inventoryItems = await _inventoryItemsRangeCache.GetItemsInRange(arguments.InventoryItem);
            if (!inventoryItems.Any() && !options.IgnoreNoMatchRange)
            {
                throw new ArgumentException(string.Format(Resources.NoMatchedInventoryItem, arguments.InventoryItem));
            }

            // BalanceTypeTable throws for any type it does not list. An unsupported type therefore
            // fails here, after the range lookups but before any per-project data is warmed.
            BalanceTable balanceTable = BalanceTypeTable(balanceType);
            if (balanceTable == BalanceTable.Budget)
            {
                // Budget rows have no branch or period dimension. Any branch value, even an empty
                // string, and any from or to period is rejected rather than silently ignored.
                if (arguments.Branch != null)
                {
                    throw new ArgumentException(Resources.BranchIsNull);
                }

                if (arguments.FromPeriod != null || arguments.ToPeriod != null)
                {
                    throw new ArgumentException(Resources.FinancialPeriodIsNull);
                }

                // Warms the budget cache one matched project at a time, each await finishing
                // before the next starts, so every project's data is loaded before the calculation
                // reads it.
                foreach (var project in projects)
                {
                    await _pmBudget.Warmup(project.Value.ProjectID);
                }

                // Task codes go in as the distinct set; the other dimensions go in as RangeItem
                // sequences so their ShouldSubtract flags stay available.
                return await CalculateBudgetBalance(balanceType, projects, distinctTaskCodes, accountGroups, costCodes, inventoryItems);
            }

            if (balanceTable == BalanceTable.ForecastDetail)
            {
                // Forecast rows also have no branch dimension. Periods are required here but,
                // unlike on the history path, are not checked against the financial period list.
                if (arguments.Branch != null)
                {
                    throw new ArgumentException(Resources.BranchIsNull);
                }

                // Both periods must be present before the reorder below, which indexes into them.
                EnsureSpecified(arguments.FromPeriod, Resources.FunctionArgumentFromPeriod);
                EnsureSpecified(arguments.ToPeriod, Resources.FunctionArgumentToPeriod);

                // Swaps the period from "MM-YYYY" or "MMYYYY" order into "YYYYMM" order, the order
                // of the cache's period keys, so that string comparison sorts periods by year and
                // then month. For example, "03-2024" and "032024" both become "202403".
                arguments.FromPeriod = arguments.FromPeriod.Replace("-", "").Substring(2) + arguments.FromPeriod.Substring(0, 2);
                // The reorder needs at least two characters in each period: Substring throws
                // ArgumentOutOfRangeException on shorter strings.
                arguments.ToPeriod = arguments.ToPeriod.Replace("-", "").Substring(2) + arguments.ToPeriod.Substring(0, 2);

                foreach (var project in projects)
                {
                    await _pmForecastDetail.Warmup(project.Value.ProjectID);
                }

                // Revision is passed on unchecked. If no segment exists for it, the calculation
                // returns 0 rather than throwing.
                return await CalculateForecastBalance(
                    balanceType,
                    projects,
                    arguments.Revision,
                    distinctTaskCodes,
                    accountGroups,
                    costCodes,
                    inventoryItems,
                    arguments.FromPeriod,
                    arguments.ToPeriod);
            }

            // For history table
            await _branches.WarmupAsync();
            // Branch is resolved even when the argument is empty, so whatever the resolver returns
            // for an empty range is kept.
            IEnumerable<RangeItem<Branch>> branches = await _branchRangeCache.GetItemsInRange(arguments.Branch);
            if (string.IsNullOrEmpty(arguments.Branch))
            {
                // With no branch given, a branch with ID 0 and ShouldSubtract false is added, so
                // rows stored under branch ID 0 are summed as positive. The set is then never
                // empty, so the no-match check below can fire only when a branch argument was
                // supplied.
                branches = branches.Union(new[] { new RangeItem<Branch>(new Branch { BranchID = 0 }, false) });
            }

            if (!branches.Any() && !options.IgnoreNoMatchRange)
            {
                throw new ArgumentException(string.Format(Resources.NoMatchedBranch, arguments.Branch));
            }

            // Periods are required for history. The check runs after the branch check, so a branch
            // error is reported first.
            EnsureSpecified(arguments.FromPeriod, Resources.FunctionArgumentFromPeriod);
            EnsureSpecified(arguments.ToPeriod, Resources.FunctionArgumentToPeriod);

            // The period list is warmed before both existence checks, and both checks finish
            // before any history data is loaded.
            await _finPeriods.WarmupAsync();
            await _ensureFinancialPeriodExists.EnsureExistsAsync(arguments.FromPeriod);
            await _ensureFinancialPeriodExists.EnsureExistsAsync(arguments.ToPeriod);

            // Same reorder as the forecast branch, for example "11-2023" or "112023" to "202311".
            // It runs after EnsureExistsAsync, so the existence check sees the period in its
            // original form. Moving this line above that check would look up the reordered string
            // instead.
            arguments.FromPeriod = arguments.FromPeriod.Replace("-", "").Substring(2) + arguments.FromPeriod.Substring(0, 2);
            arguments.ToPeriod = arguments.ToPeriod.Replace("-", "").Substring(2) + arguments.ToPeriod.Substring(0, 2);

            // History data is warmed per project only after all validation passes, so a bad period
            // or branch costs no history load.
            foreach (var project in projects)
            {
                await _pmHistory.Warmup(project.Value.ProjectID);
            }

            // The period strings passed here are already reordered, matching the keys that
            // GetPeriodsToCalculate compares against.
            return await CalculateHistoryBalance(balanceType, projects, distinctTaskCodes, accountGroups, costCodes, inventoryItems, branches, arguments.FromPeriod, arguments.ToPeriod);
        }

        /// <summary>
        /// Builds a fresh ProjectBalanceArguments for every call, so the in-place period reordering
        /// only ever affects this private object.
        /// </summary>
        public Task<decimal> GetProjectBalanceAsync(WorkbookOptions options, BalanceType balanceType, string project, string revision, string task, string accountGroup, string costCode, string inventoryItem, string branch, string fromPeriod, string toPeriod)
            => GetProjectBalanceAsync(options, balanceType,
                new ProjectBalanceArguments
                {
                    Project = project,
                    Revision = revision,
                    Task = task,
                    AccountGroup = accountGroup,
                    CostCode = costCode,
                    InventoryItem = inventoryItem,
                    Branch = branch,
                    FromPeriod = fromPeriod,
                    ToPeriod = toPeriod,
                });

        /// <summary>
        /// Maps each balance type to the table it is read from and throws ArgumentException, naming
        /// the type, for anything not listed. Each list here has to stay in step with the matching
        /// GetAmountFrom method. A type routed to a table but missing from that table's reader
        /// would throw only once a matching row is found, not here.
        /// </summary>
        private BalanceTable BalanceTypeTable(BalanceType balanceType)
        {
            switch (balanceType)
            {
                case BalanceType.AmountToInvoice:
                case BalanceType.CuryAmountToInvoice:
                case BalanceType.BudgetAmount:
                case BalanceType.CuryBudgetAmount:
                case BalanceType.BudgetQuantity:
                case BalanceType.ChangeOrderAmount:
                case BalanceType.CuryChangeOrderAmount:
                case BalanceType.ChangeOrderQuantity:
                case BalanceType.CommittedAmount:
                case BalanceType.CuryCommittedAmount:
                case BalanceType.CommittedInvoicedAmount:
                case BalanceType.CuryCommittedInvoicedAmount:
                case BalanceType.CommittedInvoicedQuantity:
                case BalanceType.CommittedOpenAmount:
                case BalanceType.CuryCommittedOpenAmount:
                case BalanceType.CommittedOpenQuantity:
                case BalanceType.CommittedQuantity:
                case BalanceType.CommittedReceivedQuantity:
                case BalanceType.CostAtCompletion:
                case BalanceType.CuryCostAtCompletion:
                case BalanceType.CostToComplete:
                case BalanceType.CuryCostToComplete:
                case BalanceType.RevisedAmount:
                case BalanceType.CuryRevisedAmount:
                case BalanceType.RevisedQuantity:
                case BalanceType.RevisedCommittedAmount:
                case BalanceType.CuryRevisedCommittedAmount:
                case BalanceType.RevisedCommittedQuantity:
                    {
                        return BalanceTable.Budget;
                    }

                // History types differ only in which periods GetPeriodsToCalculate selects; each
                // kind of value reads the same period-to-date field.
                case BalanceType.BeginningAmount:
                case BalanceType.CuryBeginningAmount:
                case BalanceType.BeginningQuantity:
                case BalanceType.EndingAmount:
                case BalanceType.CuryEndingAmount:
                case BalanceType.EndingQuantity:
                case BalanceType.TurnoverAmount:
                case BalanceType.CuryTurnoverAmount:
                case BalanceType.TurnoverQuantity:
                    {
                        return BalanceTable.History;
                    }

                // Forecast types are read from rows keyed by revision and period.
                case BalanceType.ForecastAmount:
                case BalanceType.ForecastQuantity:
                case BalanceType.ForecastRevisedAmount:
                case BalanceType.ForecastRevisedQuantity:
                    {
                        return BalanceTable.ForecastDetail;
                    }

                default:
                    {
                        throw new ArgumentException(string.Format(Resources.UnsupportedAmountType, balanceType));
                    }
            }
        }

        /// <summary>
        /// Walks account group, cost code, project, task and then inventory item. At each level
        /// except the last it checks a partial key in _pmBudget.HistorySegments, with branch always
        /// 0 and the levels not yet fixed set to 0. A missing partial key skips the whole subtree,
        /// so no GetAsync call is made for it. For example, with 4 cost codes and 5 items, an
        /// absent account-group key saves 4 × 5 = 20 lookups for each matched project task.
        /// </summary>
        private async Task<decimal> CalculateBudgetBalance(
            BalanceType balanceType,
            IEnumerable<RangeItem<Project>> projects,
            HashSet<string> tasks,
            IEnumerable<RangeItem<AccountGroup>> accountGroups,
            IEnumerable<RangeItem<CostCode>> costCodes,
            IEnumerable<RangeItem<InventoryItem>> inventoryItems)
        {
            decimal totalAmount = 0;

            // For budget table, there is no branch dimension
            foreach (var accountGroup in accountGroups)
            {
                // Partial key with only the account group set; its absence rules out every cost
                // code, project, task and item under that group.
                if (_pmBudget.HistorySegments.Contains(new PMHistoryKey(
                    branchID: 0,
                    projectID: 0,
                    taskID: 0,
                    costCodeID: 0,
                    accountGroupID: accountGroup.Value.AccountGroupID,
                    inventoryID: 0)))
                {
                    // Cost codes are checked together with the current account group, so each pair
                    // is tested once.
                    foreach (var costCode in costCodes)
                    {
                        if (_pmBudget.HistorySegments.Contains(new PMHistoryKey(
                            branchID: 0,
                            projectID: 0,
                            taskID: 0,
                            costCodeID: costCode.Value.CostCodeID,
                            accountGroupID: accountGroup.Value.AccountGroupID,
                            inventoryID: 0)))
                        {
                            foreach (var project in projects)
                            {
                                // Project-level key; a project with no budget under this pair is
                                // skipped before its tasks are listed.
                                if (_pmBudget.HistorySegments.Contains(new PMHistoryKey(
                                    branchID: 0,
                                    projectID: project.Value.ProjectID,
                                    taskID: 0,
                                    costCodeID: costCode.Value.CostCodeID,
                                    accountGroupID: accountGroup.Value.AccountGroupID,
                                    inventoryID: 0)))
                                {
                                    // Tasks come from the project itself and are kept only when
                                    // their code is in the requested set. The task-level key is
                                    // then checked before any inventory item is tried.
                                    foreach (var task in project.Value.Tasks)
                                    {
                                        if (tasks.Contains(task.TaskCD) && _pmBudget.HistorySegments.Contains(
                                            new PMHistoryKey(0, project.Value.ProjectID, task.TaskID, costCode.Value.CostCodeID, accountGroup.Value.AccountGroupID, 0)))
                                        {
                                            // Items get no partial-key check of their own; each
                                            // one costs one GetAsync, whose null result means no
                                            // row for this combination.
                                            foreach (var inventoryItem in inventoryItems)
                                            {
                                                var itemKey = new PMHistoryKey(0, project.Value.ProjectID, task.TaskID, costCode.Value.CostCodeID, accountGroup.Value.AccountGroupID, inventoryItem.Value.InventoryID);
                                                var budget = await _pmBudget.GetAsync(itemKey);
                                                if (budget != null)
                                                {
                                                    // A row is subtracted when any one of its dimensions
                                                    // is flagged, not according to how many are. Two
                                                    // flagged dimensions still subtract once. For
                                                    // example, rows of 250 and 40, with the second under
                                                    // a flagged cost code, give 250 − 40 = 210.
                                                    var shouldSubtract = accountGroup.ShouldSubtract ||
                                                                        costCode.ShouldSubtract ||
                                                                        project.ShouldSubtract ||
                                                                        inventoryItem.ShouldSubtract;
                                                    // GetAmountFromPMBudget throws for a non-budget
                                                    // type, but only once a row is found;
                                                    // BalanceTypeTable has already ruled that case out.
                                                    decimal amount = GetAmountFromPMBudget(balanceType, budget);
                                                    if (accountGroup.ShouldSubtract ||
                                                        costCode.ShouldSubtract ||
                                                        project.ShouldSubtract ||
                                                        inventoryItem.ShouldSubtract)
                                                    {
                                                        totalAmount -= amount;
                                                    }
                                                    else
                                                    {
                                                        totalAmount += amount;
                                                    }

                                                    if (_drillDownDataCollector.IsActive)
                                                    {
                                                        // The drill-down row carries the same sign flag as
                                                        // the total, so the listed rows add up to the
                                                        // returned sum.
                                                        _drillDownDataCollector.Collect(budget.ToDrilldownRow(shouldSubtract));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Returns 0 when no combination has a budget row, including when any resolved set is
            // empty.
            return totalAmount;
        }

        /// <summary>
        /// Same walk and pruning as the budget path, but every key includes the revision. Each item
        /// key yields forecast rows keyed by period, filtered to fromPeriod through toPeriod
        /// inclusive.
        /// </summary>
        private async Task<decimal> CalculateForecastBalance(
            BalanceType balanceType,
            IEnumerable<RangeItem<Project>> projects,
            string revision,
            HashSet<string> tasks,
            IEnumerable<RangeItem<AccountGroup>> accountGroups,
            IEnumerable<RangeItem<CostCode>> costCodes,
            IEnumerable<RangeItem<InventoryItem>> inventoryItems,
            string fromPeriod,
            string toPeriod)
        {
            decimal totalAmount = 0;

            // The key with only the revision set and every ID 0 decides whether the revision has
            // any data. If it is absent, the method returns 0 at once, walks no dimensions and
            // sends nothing to drill-down.
            if (!_pmForecastDetail.HistorySegments.Contains(new PMForecastDetailKey(
                revision: revision,
                projectID: 0,
                taskID: 0,
                costCodeID: 0,
                accountGroupID: 0,
                inventoryID: 0)))
            {
                return default;
            }

            // For forecast, there is not branch dimension
            foreach (var accountGroup in accountGroups)
            {
                // Same account-group, cost-code and project partial keys as the budget path, each
                // now carrying the revision.
                if (_pmForecastDetail.HistorySegments.Contains(new PMForecastDetailKey(revision, 0, 0, 0, accountGroup.Value.AccountGroupID, 0)))
                {
                    foreach (var costCode in costCodes)
                    {
                        if (_pmForecastDetail.HistorySegments.Contains(new PMForecastDetailKey(revision, 0, 0, costCode.Value.CostCodeID, accountGroup.Value.AccountGroupID, 0)))
                        {
                            foreach (var project in projects)
                            {
                                if (_pmForecastDetail.HistorySegments.Contains(new PMForecastDetailKey(revision, project.Value.ProjectID, 0, costCode.Value.CostCodeID, accountGroup.Value.AccountGroupID, 0)))
                                {
                                    foreach (var task in project.Value.Tasks)
                                    {
                                        // Tasks are filtered by code first, so the HistorySegments
                                        // lookup runs only for requested tasks.
                                        if (tasks.Contains(task.TaskCD) &&
                                            _pmForecastDetail.HistorySegments.Contains(new PMForecastDetailKey(revision, project.Value.ProjectID, task.TaskID, costCode.Value.CostCodeID, accountGroup.Value.AccountGroupID, 0)))
                                        {
                                            foreach (var inventoryItem in inventoryItems)
                                            {
                                                var itemKey = new PMForecastDetailKey(revision, project.Value.ProjectID, task.TaskID, costCode.Value.CostCodeID, accountGroup.Value.AccountGroupID, inventoryItem.Value.InventoryID);
                                                // Returns period-keyed forecast rows for one full
                                                // key, or null when there are none.
                                                var forecastsByPeriod = await _pmForecastDetail.GetAsync(itemKey);
                                                if (forecastsByPeriod != null)
                                                {
                                                    // Period keys are compared as strings in the YYYYMM
                                                    // order, so lexical order matches time order. With
                                                    // fromPeriod 202311 and toPeriod 202402, the rows
                                                    // for 202312 and 202401 are included, 202310 and
                                                    // 202403 are not, and both bounds themselves are
                                                    // included.
                                                    foreach (var forecast in forecastsByPeriod
                                                        .Where(p => string.Compare(p.Key, fromPeriod) >= 0 && string.Compare(p.Key, toPeriod) <= 0)
                                                        .Select(p => p.Value))
                                                    {
                                                        var shouldSubtract = accountGroup.ShouldSubtract ||
                                                                            costCode.ShouldSubtract ||
                                                                            project.ShouldSubtract ||
                                                                            inventoryItem.ShouldSubtract;
                                                        // Each period row in the window contributes its own
                                                        // amount, so a three-month window adds three values
                                                        // for the same key.
                                                        decimal amount = GetAmountFromPMForecastDetail(balanceType, forecast);
                                                        if (accountGroup.ShouldSubtract ||
                                                            costCode.ShouldSubtract ||
                                                            project.ShouldSubtract ||
                                                            inventoryItem.ShouldSubtract)
                                                        {
                                                            totalAmount -= amount;
                                                        }
                                                        else
                                                        {
                                                            totalAmount += amount;
                                                        }

                                                        if (_drillDownDataCollector.IsActive)
                                                        {
                                                            // One drill-down row is sent for each period row,
                                                            // not one for each key.
                                                            _drillDownDataCollector.Collect(forecast.ToDrilldownRow(shouldSubtract));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return totalAmount;
        }

        /// <summary>
        /// Adds the branch as the outermost level, so each branch's rows are summed separately and
        /// a flagged branch subtracts every row under it. Which periods count is left to
        /// GetPeriodsToCalculate, which decides by balance type.
        /// </summary>
        private async Task<decimal> CalculateHistoryBalance(
            BalanceType balanceType,
            IEnumerable<RangeItem<Project>> projects,
            HashSet<string> tasks,
            IEnumerable<RangeItem<AccountGroup>> accountGroups,
            IEnumerable<RangeItem<CostCode>> costCodes,
            IEnumerable<RangeItem<InventoryItem>> inventoryItems,
            IEnumerable<RangeItem<Branch>> branches,
            string fromPeriod,
            string toPeriod)
        {
            decimal totalAmount = 0;
            foreach (var branch in branches)
            {
                // Branch-only partial key: a branch with no history is skipped before any other
                // dimension is walked.
                if (_pmHistory.HistorySegments.Contains(new PMHistoryKey(
                    branchID: branch.Value.BranchID,
                    projectID: 0,
                    taskID: 0,
                    costCodeID: 0,
                    accountGroupID: 0,
                    inventoryID: 0)))
                {
                    foreach (var accountGroup in accountGroups)
                    {
                        if (_pmHistory.HistorySegments.Contains(new PMHistoryKey(
                            branchID: branch.Value.BranchID,
                            projectID: 0,
                            taskID: 0,
                            costCodeID: 0,
                            accountGroupID: accountGroup.Value.AccountGroupID,
                            inventoryID: 0)))
                        {
                            foreach (var costCode in costCodes)
                            {
                                if (_pmHistory.HistorySegments.Contains(new PMHistoryKey(
                                    branchID: branch.Value.BranchID,
                                    projectID: 0,
                                    taskID: 0,
                                    costCodeID: costCode.Value.CostCodeID,
                                    accountGroupID: accountGroup.Value.AccountGroupID,
                                    inventoryID: 0)))
                                {
                                    // Project, task and item levels repeat the budget walk, with
                                    // the branch ID filled in on every key.
                                    foreach (var project in projects)
                                    {
                                        if (_pmHistory.HistorySegments.Contains(new PMHistoryKey(
                                            branchID: branch.Value.BranchID,
                                            projectID: project.Value.ProjectID,
                                            taskID: 0,
                                            costCodeID: costCode.Value.CostCodeID,
                                            accountGroupID: accountGroup.Value.AccountGroupID,
                                            inventoryID: 0)))
                                        {
                                            foreach (var task in project.Value.Tasks)
                                            {
                                                if (tasks.Contains(task.TaskCD) && _pmHistory.HistorySegments.Contains(
                                                    new PMHistoryKey(branch.Value.BranchID, project.Value.ProjectID, task.TaskID, costCode.Value.CostCodeID, accountGroup.Value.AccountGroupID, 0)))
                                                {
                                                    foreach (var inventoryItem in inventoryItems)
                                                    {
                                                        // Returns null when this exact key has no history;
                                                        // otherwise it returns a lazy sequence that the loop
                                                        // below enumerates.
                                                        var historyValues = await GetPeriodsToCalculate(balanceType, project.Value, task, accountGroup.Value, costCode.Value, inventoryItem.Value, branch.Value, fromPeriod, toPeriod);
                                                        if (historyValues != null)
                                                        {
                                                            foreach (var value in historyValues)
                                                            {
                                                                // Unlike the budget and forecast paths, the branch
                                                                // flag also counts here, so five flags decide the
                                                                // sign.
                                                                var shouldSubtract = accountGroup.ShouldSubtract ||
                                                                                        costCode.ShouldSubtract ||
                                                                                        project.ShouldSubtract ||
                                                                                        inventoryItem.ShouldSubtract ||
                                                                                        branch.ShouldSubtract;
                                                                // All three history kinds read period-to-date
                                                                // fields, so the total is a plain sum over the
                                                                // selected periods.
                                                                decimal amount = GetAmountFromPMHistory(balanceType, value);
                                                                if (accountGroup.ShouldSubtract ||
                                                                    costCode.ShouldSubtract ||
                                                                    project.ShouldSubtract ||
                                                                    inventoryItem.ShouldSubtract ||
                                                                    branch.ShouldSubtract)
                                                                {
                                                                    totalAmount -= amount;
                                                                }
                                                                else
                                                                {
                                                                    totalAmount += amount;
                                                                }

                                                                if (_drillDownDataCollector.IsActive)
                                                                {
                                                                    _drillDownDataCollector.Collect(value.ToDrilldownRow(shouldSubtract));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The sum covers every branch, project, task and item combination that passed the
            // checks.
            return totalAmount;
        }

        /// <summary>
        /// Loads history for one fully specified key and returns its values whose period key falls
        /// inside the window for the balance type. The filtering is deferred, so it runs when the
        /// caller enumerates the result.
        /// </summary>
        private async Task<IEnumerable<PMHistory>> GetPeriodsToCalculate(
            BalanceType balanceType, Project project,
            ProjectTask task,
            AccountGroup accountGroup,
            CostCode costCode,
            InventoryItem inventoryItem,
            Branch branch,
            string fromPeriod,
            string toPeriod)
        {
            PMHistoryKey key = new PMHistoryKey(branch.BranchID, project.ProjectID, task.TaskID, costCode.CostCodeID, accountGroup.AccountGroupID, inventoryItem.InventoryID);

            // The value is a set of period-keyed history rows, filtered by key below.
            var historyValue = await _pmHistory.GetAsync(key);
            if (historyValue == null)
            {
                return null;
            }

            // History balance types always calculate the amounts based on a range of history values
            switch (balanceType)
            {
                case BalanceType.BeginningAmount:
                case BalanceType.CuryBeginningAmount:
                case BalanceType.BeginningQuantity:
                    {
                        // Beginning types take every period strictly before toPeriod, not before
                        // fromPeriod. With toPeriod 202403 they include 202402 and earlier but not
                        // 202403.
                        return historyValue.Where(p => string.Compare(p.Key, toPeriod) < 0).Select(p => p.Value);
                    }

                case BalanceType.EndingAmount:
                case BalanceType.CuryEndingAmount:
                case BalanceType.EndingQuantity:
                    {
                        // Ending types include toPeriod itself. For the same toPeriod, the ending
                        // sum minus the beginning sum is exactly the toPeriod row.
                        return historyValue.Where(p => string.Compare(p.Key, toPeriod) <= 0).Select(p => p.Value);
                    }

                default:
                    {
                        // The turnover types, the remaining history types, take fromPeriod through
                        // toPeriod inclusive; this is the only window that uses fromPeriod.
                        return historyValue.Where(p => string.Compare(p.Key, fromPeriod) >= 0 && string.Compare(p.Key, toPeriod) <= 0).Select(p => p.Value);
                    }
            }
        }

        /// <summary>
        /// Reads one field of a budget row for the balance type. Some names differ from the field
        /// they read: the Committed types read the CommittedOrig fields, while the RevisedCommitted
        /// types read the plain Committed fields.
        /// </summary>
        private static decimal GetAmountFromPMBudget(BalanceType balanceType, PMBudget budget)
        {
            switch (balanceType)
            {
                case BalanceType.AmountToInvoice: return budget.AmountToInvoice;
                case BalanceType.CuryAmountToInvoice: return budget.CuryAmountToInvoice;
                case BalanceType.BudgetAmount: return budget.Amount;
                case BalanceType.CuryBudgetAmount: return budget.CuryAmount;
                case BalanceType.BudgetQuantity: return budget.Qty;
                case BalanceType.ChangeOrderAmount: return budget.ChangeOrderAmount;
                case BalanceType.CuryChangeOrderAmount: return budget.CuryChangeOrderAmount;
                case BalanceType.ChangeOrderQuantity: return budget.ChangeOrderQty;
                case BalanceType.CostAtCompletion: return budget.CostAtCompletion;
                case BalanceType.CuryCostAtCompletion: return budget.CuryCostAtCompletion;
                case BalanceType.CostToComplete: return budget.CostToComplete;
                case BalanceType.CuryCostToComplete: return budget.CuryCostToComplete;
                case BalanceType.RevisedAmount: return budget.RevisedAmount;
                case BalanceType.CuryRevisedAmount: return budget.CuryRevisedAmount;
                case BalanceType.RevisedQuantity: return budget.RevisedQty;
                case BalanceType.CommittedAmount: return budget.CommittedOrigAmount;
                case BalanceType.CuryCommittedAmount: return budget.CuryCommittedOrigAmount;
                case BalanceType.CommittedQuantity: return budget.CommittedOrigQty;
                case BalanceType.CommittedInvoicedAmount: return budget.CommittedInvoicedAmount;
                case BalanceType.CuryCommittedInvoicedAmount: return budget.CuryCommittedInvoicedAmount;
                case BalanceType.CommittedInvoicedQuantity: return budget.CommittedInvoicedQty;
                case BalanceType.CommittedOpenAmount: return budget.CommittedOpenAmount;
                case BalanceType.CuryCommittedOpenAmount: return budget.CuryCommittedOpenAmount;
                case BalanceType.CommittedOpenQuantity: return budget.CommittedOpenQty;
                case BalanceType.CommittedReceivedQuantity: return budget.CommittedReceivedQty;
                case BalanceType.RevisedCommittedAmount: return budget.CommittedAmount;
                case BalanceType.CuryRevisedCommittedAmount: return budget.CuryCommittedAmount;
                case BalanceType.RevisedCommittedQuantity: return budget.CommittedQty;
                default:
                    {
                        throw new ArgumentException(string.Format(Resources.UnsupportedAmountType, balanceType));
                    }
            }
        }

        /// <summary>
        /// Both forecast amount types read currency amount fields, CuryAmount and
        /// CuryRevisedAmount; the quantity types read Qty and RevisedQty.
        /// </summary>
        private static decimal GetAmountFromPMForecastDetail(BalanceType balanceType, PMForecastDetail forecast)
        {
            switch (balanceType)
            {
                case BalanceType.ForecastAmount: return forecast.CuryAmount;
                case BalanceType.ForecastRevisedAmount: return forecast.CuryRevisedAmount;
                case BalanceType.ForecastQuantity: return forecast.Qty;
                case BalanceType.ForecastRevisedQuantity: return forecast.RevisedQty;
                default:
                    {
                        throw new ArgumentException(string.Format(Resources.UnsupportedAmountType, balanceType));
                    }
            }
        }

        /// <summary>
        /// Each history type reads a single period-to-date field. Beginning, Ending and Turnover of
        /// one kind read the same field and differ only in the periods selected, so summing
        /// FinPtdAmount over every period up to and including 202403 gives the ending amount.
        /// </summary>
        private static decimal GetAmountFromPMHistory(BalanceType balanceType, PMHistory hist)
        {
            switch (balanceType)
            {
                case BalanceType.BeginningAmount:
                case BalanceType.EndingAmount:
                case BalanceType.TurnoverAmount:
                    {
                        return hist.FinPtdAmount;
                    }

                case BalanceType.BeginningQuantity:
                case BalanceType.EndingQuantity:
                case BalanceType.TurnoverQuantity:
                    {
                        return hist.FinPtdQty;
                    }

                case BalanceType.CuryBeginningAmount:
                case BalanceType.CuryEndingAmount:
                case BalanceType.CuryTurnoverAmount:
                    {
                        return hist.FinPtdCuryAmount;
                    }

                default:
                    {
                        throw new ArgumentException(string.Format(Resources.UnsupportedAmountType, balanceType));
                    }
            }
        }

        /// <summary>
        /// Rejects null, empty and whitespace-only values with
        /// MissingRequiredFunctionArgumentException naming the argument. It is static and internal,
        /// so it can be used without an instance.
        /// </summary>
        internal static void EnsureSpecified(string argumentValue, string functionArgumentName)
        {
            if (string.IsNullOrWhiteSpace(argumentValue))
            {
                throw new MissingRequiredFunctionArgumentException(functionArgumentName);
            }
        }
    }
}
