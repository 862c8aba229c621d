/*
 * Registers Excel-DNA worksheet functions that return arrays, each a thin wrapper that hands its
 * arguments to a computer service resolved through Autofac. TEXTSPLIT, COLLATE and UNIQUEBYPATTERN
 * run synchronously through RunSynchronousConnectionless and resolve their service from the root
 * Common.Container, so they take no connection argument. The EXPAND…RANGE and …WITHHISTORY
 * functions go through RunAsTask with a connection name, resolve their services from that
 * connection's scope, and pass an array of their raw inputs along. The entity expansions funnel
 * into two private helpers, which differ only in whether an IncludeInactive flag is coerced and
 * applied.
 */
using Autofac;
using ExcelDna.Integration;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Functions.RangeExpansion;
using Talbevia.Reports.Functions.Registration;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Util;
using System.Runtime.CompilerServices;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports
{
    /// <summary>
    /// Holds no state of its own; every member is a static entry point or a static helper, and each
    /// result comes from a resolved service.
    /// </summary>
    public static class RangeExpansionFunctions
    {
        [ExcelFunction(Description = "SplitsTextByDelimiterReturnsArray", Name = "TEXTSPLIT", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360055723891")]

        public static object[,] TextSplit(
            [ExcelArgument(Description = "SourceTextToSplitIntoSegments", Name = "FunctionArgumentText")] string text,
            [ExcelArgument(Description = "DelimiterSeparatingSegmentsInSourceText", Name = "FunctionArgumentDelimiter")] string delimiter
        )
        {
            // The text and delimiter reach ITextSplitFunctionComputer unchanged, and the discarded
            // lambda parameter means the synchronous runner's context is never used.
            return FunctionsHelper.RunSynchronousConnectionless((_) => Common.Container.Resolve<ITextSplitFunctionComputer>().Compute(text, delimiter));
        }


        /// <summary>
        /// COLLATE's first three arrays bind to named parameters, and any further arrays land in
        /// the params array otherArrays.
        /// </summary>
        [ExcelFunction(Description = "FunctionCollateHint", Name = "COLLATE", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360052718351")]

        public static object[,] Collate(
            [ExcelArgument(Description = "FunctionCollateArrayHint", Name = "FunctionArgumentArray")] object[,] array1,
            [ExcelArgument(Description = "FunctionCollateArrayHint", Name = "FunctionArgumentOtherArray1")] object[,] array2,
            [ExcelArgument(Description = "FunctionCollateArrayHint", Name = "FunctionArgumentOtherArray2")] object[,] array3,
            [ExcelArgument(Description = "FunctionCollateArrayHint", Name = "FunctionArgumentOtherArrays")] params object[] otherArrays
        )
        {
            // All four array arguments are forwarded as they arrive, with no FunctionArgument
            // wrapping, unlike UNIQUEBYPATTERN below.
            return FunctionsHelper.RunSynchronousConnectionless((_) => Common.Container.Resolve<ICollateFunctionComputer>().Compute(array1, array2, array3, otherArrays));
        }


        /// <summary>
        /// UNIQUEBYPATTERN returns object rather than object[,], and its optional column index is
        /// typed object, leaving its interpretation, including the omitted case, to the computer.
        /// </summary>
        [ExcelFunction(Description = "FunctionUniqueByPatternHint", Name = "UNIQUEBYPATTERN", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360050548191")]

        public static object UniqueByPattern(
            [ExcelArgument(Description = "ExcelRangeOrSpillingCellToBeProcessed", Name = "Range")] object[,] range,
            [ExcelArgument(Description = "InclusionExclusionPatternDescription", Name = "Pattern")] string pattern,
            [ExcelOptionalArgument(Description = "WhichColumnOfSourceRangeToApplyToDefaultOne", Name = "FunctionArgumentColumnIndex")] object columnIndexObject
        )
        {
            // Each argument is wrapped by FunctionArgument.Create together with its localized name
            // from Resources, so the computer receives each value paired with the name of the
            // argument it came from.
            return FunctionsHelper.RunSynchronousConnectionless((_) => Common.Container.Resolve<IUniqueByPatternFunctionComputer>().Compute(
                FunctionArgument.Create(range, Resources.Range),
                FunctionArgument.Create(pattern, Resources.Pattern),
                FunctionArgument.Create(columnIndexObject, Resources.FunctionArgumentColumnIndex)));
        }



        /// <summary>
        /// Account classes use the helper without inactive handling, so this function offers no
        /// IncludeInactive argument.
        /// </summary>
        [ExcelFunction(Description = "ReturnsArrayOfAccountClassCodesSatisfyingRange", Name = "EXPANDACCOUNTCLASSRANGE", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360044322772/")]

        public static object ExpandAccountClassRange(
            [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
            [ExcelArgument(Description = "RangeExpressionByWhichSelectEntities", Name = "Range")] string range
        )
        {
            // The selector picks AccountClassCD from each matched entity, and those strings are
            // the values placed in the returned matrix.
            return ComputeForEntityWithoutActiveFlag<Data.AccountClass>(connectionName, range, accountClass => accountClass.AccountClassCD);
        }



        [ExcelFunction(Description = "ReturnsArrayOfAccountGroupCodesSatisfyingRange", Name = "EXPANDACCOUNTGROUPRANGE", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360044771351/")]

        public static object ExpandAccountGroupRange(
          [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
          [ExcelArgument(Description = "RangeExpressionByWhichSelectEntities", Name = "Range")] string range,
          [ExcelArgument(Description = "FlagWhetherShouldIncludeInactiveDefaultTrue", Name = "IncludeInactive")] object shouldIncludeInactiveGroups
          )
        {
            // The raw IncludeInactive value is only wrapped here, not converted; the conversion to
            // a boolean happens later, inside ComputeForEntityWithActiveFlag.
            return ComputeForEntityWithActiveFlag<Data.AccountGroup>(connectionName, range, FunctionArgument.Create(shouldIncludeInactiveGroups, Resources.IncludeInactive), group => group.AccountGroupCD);
        }



        /// <summary>
        /// Account codes follow the same flow as account groups, with the inactive flag applied by
        /// the shared helper.
        /// </summary>
        [ExcelFunction(Description = "ReturnsArrayOfAccountCodesSatisfyingRange", Name = "EXPANDACCOUNTRANGE", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360044771331/")]

        public static object ExpandAccountRange(
          [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
          [ExcelArgument(Description = "RangeExpressionByWhichSelectEntities", Name = "Range")] string range,
          [ExcelArgument(Description = "FlagWhetherShouldIncludeInactiveDefaultTrue", Name = "IncludeInactive")] object shouldIncludeInactiveAccounts
          )
        {
            // The selector returns AccountCD, so the result lists account codes rather than
            // descriptions or IDs.
            return ComputeForEntityWithActiveFlag<Data.Account>(connectionName, range, FunctionArgument.Create(shouldIncludeInactiveAccounts, Resources.IncludeInactive), account => account.AccountCD);
        }



        [ExcelFunction(Description = "ReturnsArrayOfSubaccountsSatisfyingRange", Name = "EXPANDSUBACCOUNTRANGE", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360044322832/")]

        public static object ExpandSubaccountRange(
         [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
         [ExcelArgument(Description = "RangeExpressionByWhichSelectEntities", Name = "Range")] string range,
         [ExcelArgument(Description = "FlagWhetherShouldIncludeInactiveDefaultTrue", Name = "IncludeInactive")] object shouldIncludeInactiveSubaccounts
         )
        {
            // Subaccount codes come from SubaccountCD; Data.Subaccount must implement
            // Data.IEntityWithActiveFlag, as the helper's generic constraint requires.
            return ComputeForEntityWithActiveFlag<Data.Subaccount>(connectionName, range, FunctionArgument.Create(shouldIncludeInactiveSubaccounts, Resources.IncludeInactive), subaccount => subaccount.SubaccountCD);
        }



        [ExcelFunction(Description = "ReturnsArrayOfBranchCodesSatisfyingRange", Name = "EXPANDBRANCHRANGE", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360044771411/")]

        public static object ExpandBranchRange(
          [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
          [ExcelArgument(Description = "RangeExpressionByWhichSelectEntities", Name = "Range")] string range,
          [ExcelArgument(Description = "FlagWhetherShouldIncludeInactiveDefaultTrue", Name = "IncludeInactive")] object shouldIncludeInactiveBranches
          )
        {
            // Branch codes come from BranchCD, with inactive branches included or excluded
            // according to the coerced flag.
            return ComputeForEntityWithActiveFlag<Data.Branch>(connectionName, range, FunctionArgument.Create(shouldIncludeInactiveBranches, Resources.IncludeInactive), branch => branch.BranchCD);
        }



        [ExcelFunction(Description = "ReturnsArrayOfProjectCodesSatisfyingRange", Name = "EXPANDPROJECTRANGE", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360044771451/")]

        public static object ExpandProjectRange(
          [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
          [ExcelArgument(Description = "RangeExpressionByWhichSelectEntities", Name = "Range")] string range,
          [ExcelArgument(Description = "FlagWhetherShouldIncludeInactiveDefaultTrue", Name = "IncludeInactive")] object shouldIncludeInactiveProjects
          )
        {
            // Project codes come from ProjectCD; an omitted IncludeInactive argument behaves like
            // TRUE, which is the helper's default.
            return ComputeForEntityWithActiveFlag<Data.Project>(connectionName, range, FunctionArgument.Create(shouldIncludeInactiveProjects, Resources.IncludeInactive), project => project.ProjectCD);
        }



        /// <summary>
        /// Inventory items have no IncludeInactive argument here and go through the expansion
        /// without an active flag.
        /// </summary>
        [ExcelFunction(Description = "ReturnsArrayOfInventoryItemCodesSatisfyingRange", Name = "EXPANDINVENTORYITEMRANGE", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360044322912/")]

        public static object ExpandInventoryItemRange(
            [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
            [ExcelArgument(Description = "RangeExpressionByWhichSelectEntities", Name = "Range")] string range
        )
        {
            // InventoryCD is the value taken from each matched item.
            return ComputeForEntityWithoutActiveFlag<Data.InventoryItem>(connectionName, range, item => item.InventoryCD);
        }



        [ExcelFunction(Description = "ReturnsArrayOfCostCodesSatisfyingRange", Name = "EXPANDCOSTCODERANGE", Category = "P0ListFunctions",
          HelpTopic = "https://help.example/hc/articles/360044322932/")]

        public static object ExpandCostCodeRange(
          [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
          [ExcelArgument(Description = "RangeExpressionByWhichSelectEntities", Name = "Range")] string range
          )
        {
            // Cost codes also take no inactive flag, and CostCodeCD supplies each returned value.
            return ComputeForEntityWithoutActiveFlag<Data.CostCode>(connectionName, range, code => code.CostCodeCD);
        }


        /// <summary>
        /// The ledger, branch, account and subaccount ranges are optional strings passed straight
        /// through, while both periods and the flag are wrapped with their resource names for the
        /// computer.
        /// </summary>
        [ExcelFunction(Description = "ReturnsAllAccountSubaccountCombinationsWithHistoryOverPeriodsWithinAnySpecifiedLedgerOrBranch", Name = "ACCOUNTSANDSUBACCOUNTSWITHHISTORY", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360047011752/")]
        public static object AccountsAndSubaccountsWithHistory(
            [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
            [ExcelOptionalArgument(Description = "OptionalLedgerRangeToCheckForGLHistoryDefaultHistoryFromAllLedgers", Name = "FunctionArgumentLedgerRange")] string ledgerRange,
            [ExcelOptionalArgument(Description = "OptionalBranchRangeToCheckForGLHistoryDefaultHistoryFromAllBranches", Name = "FunctionArgumentBranchRange")] string branchRange,
            [ExcelOptionalArgument(Description = "OptionalAccountRangeToIncludeDefaultAllAccounts", Name = "FunctionArgumentAccountRange")] string accountRange,
            [ExcelOptionalArgument(Description = "OptionalSubaccountRangeToIncludeDefaultAllSubaccounts", Name = "FunctionArgumentSubaccountRange")] string subaccountRange,
            [ExcelArgument(Description = "StartFinancialPeriodInclusive", Name = "FunctionArgumentFromPeriod")] string startPeriodInclusive,
            [ExcelArgument(Description = "EndFinancialPeriodInclusive", Name = "FunctionArgumentToPeriod")] string endPeriodInclusive,
            [ExcelOptionalArgument(Description = "IncludeInactiveAccountsSubaccountsBranchesFromRangesDefaultTrue", Name = "IncludeInactive")] object shouldIncludeInactive)
        {
            // IAccountsAndSubaccountsWithHistoryFunctionComputer is resolved from the scope of the
            // connection that RunAsTask supplies, and all eight inputs, connection name first, are
            // listed in parameter order in the array handed to RunAsTask.
            return FunctionsHelper.RunAsTask(
                connectionName,
                async (computationContext) => await Common.GetConnectionScope(computationContext.Connection).Context
                    .Resolve<IAccountsAndSubaccountsWithHistoryFunctionComputer>().ComputeAsync(
                        ledgerRange, branchRange, accountRange, subaccountRange,
                        FunctionArgument.Create(startPeriodInclusive, Resources.FunctionArgumentFromPeriod), FunctionArgument.Create(endPeriodInclusive, Resources.FunctionArgumentToPeriod),
                        FunctionArgument.Create(shouldIncludeInactive, Resources.IncludeInactive)),
                new object[] { connectionName, ledgerRange, branchRange, accountRange, subaccountRange, startPeriodInclusive, endPeriodInclusive, shouldIncludeInactive });

        }

        /// <summary>
        /// ACCOUNTSWITHHISTORY has the same parameters and flow as
        /// ACCOUNTSANDSUBACCOUNTSWITHHISTORY; only the resolved computer differs, and here the
        /// subaccount range is described as a history filter rather than an inclusion list.
        /// </summary>
        [ExcelFunction(Description = "ReturnsAllAccountsWithHistoryOverPeriodsWithinAnySpecifiedLedgerBranchOrSubaccount", Name = "ACCOUNTSWITHHISTORY", Category = "P0ListFunctions",
            HelpTopic = "https://help.example/hc/articles/360047605491/")]
        public static object AccountsWithHistory(
            [ExcelArgument(Description = "FunctionConnectionParameterHint", Name = "FunctionArgumentConnection")] string connectionName,
            [ExcelOptionalArgument(Description = "OptionalLedgerRangeToCheckForGLHistoryDefaultHistoryFromAllLedgers", Name = "FunctionArgumentLedgerRange")] string ledgerRange,
            [ExcelOptionalArgument(Description = "OptionalBranchRangeToCheckForGLHistoryDefaultHistoryFromAllBranches", Name = "FunctionArgumentBranchRange")] string branchRange,
            [ExcelOptionalArgument(Description = "OptionalAccountRangeToIncludeDefaultAllAccounts", Name = "FunctionArgumentAccountRange")] string accountRange,
            [ExcelOptionalArgument(Description = "OptionalSubaccountRangeToCheckForGLHistoryDefaultAllSubaccounts", Name = "FunctionArgumentSubaccountRange")] string subaccountRange,
            [ExcelArgument(Description = "StartFinancialPeriodInclusive", Name = "FunctionArgumentFromPeriod")] string startPeriodInclusive,
            [ExcelArgument(Description = "EndFinancialPeriodInclusive", Name = "FunctionArgumentToPeriod")] string endPeriodInclusive,
            [ExcelOptionalArgument(Description = "IncludeInactiveAccountsSubaccountsBranchesFromRangesDefaultTrue", Name = "IncludeInactive")] object shouldIncludeInactive)
        {
            // Like ACCOUNTSANDSUBACCOUNTSWITHHISTORY, this lists the eight inputs in parameter
            // order, so a new parameter belongs both in the ComputeAsync call and in this array.
            return FunctionsHelper.RunAsTask(
                connectionName,
                async (computationContext) => await Common.GetConnectionScope(computationContext.Connection).Context
                    .Resolve<IAccountsWithHistoryFunctionComputer>().ComputeAsync(
                        ledgerRange, branchRange, accountRange, subaccountRange,
                        FunctionArgument.Create(startPeriodInclusive, Resources.FunctionArgumentFromPeriod), FunctionArgument.Create(endPeriodInclusive, Resources.FunctionArgumentToPeriod),
                        FunctionArgument.Create(shouldIncludeInactive, Resources.IncludeInactive)),
                new object[] { connectionName, ledgerRange, branchRange, accountRange, subaccountRange, startPeriodInclusive, endPeriodInclusive, shouldIncludeInactive });
        }

        /// <summary>
        /// Shared body for the expansions that have no inactive filter. C# fills callerFunctionName
        /// with the calling method's name, for example ExpandCostCodeRange, because the public
        /// wrappers never pass it; the name is then forwarded to RunAsTask with the two-element
        /// input array.
        /// </summary>
        private static object ComputeForEntityWithoutActiveFlag<TEntity>(
              string connectionName, string range, System.Func<TEntity, string> valueSelector, [CallerMemberName] string callerFunctionName = null)
        {
            // The lambda runs with the computation context that RunAsTask builds for
            // connectionName, and its Connection selects the Autofac scope used below.
            return FunctionsHelper.RunAsTask(connectionName, async (computationContext) =>
            {
                // Services resolve from this per-connection scope, unlike the connectionless
                // functions, which use the root Common.Container.
                var connectionScopeResolver = Common.GetConnectionScope(computationContext.Connection).Context;
                // The range is expanded to one string per matched entity through valueSelector.
                // SideEffectIfEmpty receives a lambda that throws ArgumentException with the range
                // text formatted into NoEntityMatchesRange, and the sequence then becomes the
                // returned object matrix through AsObjectMatrixColumn.
                return (await connectionScopeResolver.Resolve<IExpandEntityRangeWithoutActiveFlagToDescriptionSequence<TEntity>>().ExpandAsync(range, valueSelector))
                    .SideEffectIfEmpty(() => throw new System.ArgumentException(string.Format(Resources.NoEntityMatchesRange, range))).AsObjectMatrixColumn();
            },
            new object[] { connectionName, range },
            callerFunctionName);
        }

        /// <summary>
        /// Shared body for the expansions that apply an inactive flag; the constraint limits
        /// TEntity to types implementing Data.IEntityWithActiveFlag. The flag arrives uncoerced,
        /// and its raw Value, not the coerced boolean, goes into the input array for RunAsTask.
        /// </summary>
        private static object ComputeForEntityWithActiveFlag<TEntity>(string connectionName, string range,
            IFunctionArgument<object> shouldIncludeInactiveEntities, System.Func<TEntity, string> valueSelector,
            [CallerMemberName] string callerFunctionName = null) where TEntity : Data.IEntityWithActiveFlag
        {
            // RunAsTask receives the connection name, the async work, the three raw inputs and the
            // caller's name, in the same order as the helper without an active flag.
            return FunctionsHelper.RunAsTask(
                connectionName,
                async (computationContext) =>
                {
                    // The connection scope is fetched once and reused for both resolutions, so
                    // coercion and expansion come from the same connection's container.
                    var connectionScope = Common.GetConnectionScope(computationContext.Connection);
                    // Because of defaultIfMissing: true, an omitted argument counts as true; for
                    // example, =EXPANDACCOUNTRANGE(conn, range) with no third argument requests
                    // InactiveEntityHandling.Include.
                    var shouldIncludeInactive =
                        connectionScope.Context.Resolve<ICoerceExcelParameterValueToBoolean>()
                        .CoerceToBooleanWithDefault(shouldIncludeInactiveEntities, defaultIfMissing: true).Value;

                    // True maps to Include and false maps to Exclude, which drops
                    // inactive entities before the empty check. A range that matches only inactive
                    // entities therefore raises the no-match error when IncludeInactive is false.
                    return (await connectionScope.Context.Resolve<IExpandEntityRangeWithActiveFlagToDescriptionSequence<TEntity>>()
                    .ExpandAsync(range, (shouldIncludeInactive) ? InactiveEntityHandling.Include : InactiveEntityHandling.Exclude, valueSelector))
                    .SideEffectIfEmpty(() => throw new System.ArgumentException(string.Format(Resources.NoEntityMatchesRange, range))).AsObjectMatrixColumn();
                },
                new object[] { connectionName, range, shouldIncludeInactiveEntities.Value },
                callerFunctionName);
        }
    }
}
