/*
 * Exposes general-ledger lookups to Excel as worksheet functions, registered through ExcelDna
 * attributes. Every public method passes the connection name, a computation lambda and its raw
 * arguments to FunctionsHelper.RunAsTask, and the lambda resolves the services it needs from the
 * Autofac scope that Common.GetConnectionScope returns for the context's connection. Code-to-name
 * lookups go through GetFromCache, which checks that the code was supplied, reads a typed cache
 * and maps the entity to a cell value or a not-found message. Balance functions build one
 * AccountBalanceArguments shape and differ only in BalanceType and in how the dates are filled,
 * while list functions hand off to GLHelper or to resolved function computers.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using ExcelDna.Integration;
using Talbevia.Reports.Data;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.Functions.GeneralLedger;
using Talbevia.Reports.Functions.Registration;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;

namespace Talbevia.Reports
{
    /// <summary>
    /// Holds no fields, so each call rebuilds its services from the scope of the connection it
    /// names. The worksheet name of each function comes from the Name property of its ExcelFunction
    /// attribute, not from the C# method name.
    /// </summary>
    public static class GLFunctions
    {
        /// <summary>
        /// Resolves GLHelper from the scope of the context's connection on every call rather than
        /// keeping it in a static field. This means two workbooks using different connections never
        /// share a helper through this class.
        /// </summary>
        private static GLHelper GLHelperFactory(IFunctionComputationContext context) =>
            Common.GetConnectionScope(context.Connection).Context.Resolve<GLHelper>();

        /// <summary>
        /// Resolves the financial-period service in the same way as GLHelperFactory, from the scope
        /// of the context's own connection. FinancialPeriodByDate and FinancialPeriod both depend
        /// on it.
        /// </summary>
        private static IFinancialPeriodHelper FinancialPeriodHelperFactory(IFunctionComputationContext context) =>
            Common.GetConnectionScope(context.Connection).Context.Resolve<IFinancialPeriodHelper>();

        /// <summary>
        /// The cache is looked up by entity type, so Account, Subaccount, Branch, AccountClass and
        /// FinPeriod each get their own string-keyed cache. The constraint restricts T to entities
        /// that carry a last-modified timestamp, because the registered caches are typed on that
        /// interface.
        /// </summary>
        private static ICache<string, T> CacheFactory<T>(IFunctionComputationContext context)
            where T : IEntityWithLastModifiedDateTime =>
            Common.GetConnectionScope(context.Connection).Context.Resolve<ICache<string, T>>();

        /// <summary>
        /// Supplies the coercer that turns raw Excel cell values into nullable dates and integers.
        /// FinancialPeriodByDate and FinancialPeriod use it inside their tasks, before they call
        /// the period helper.
        /// </summary>
        private static ICoerceExcelParameterValueToNullableStruct CoerceExcelParameterFactory(IFunctionComputationContext context) =>
            Common.GetConnectionScope(context.Connection).Context.Resolve<ICoerceExcelParameterValueToNullableStruct>();

        /// <summary>
        /// Passes the consolidation account code to GLHelper unchanged, together with the workbook
        /// options. Unlike the name lookups, nothing here checks that the code was specified before
        /// the helper is called.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountConsolListHint),
            Name = "ACCOUNTCONSOLIST",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360039931132-ACCOUNTCONSOLIST")]
        public static object AccountConsoList(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionConsolAccountCodeHint),
                Name = nameof(Resources.FunctionArgumentConsolAccountCode))]
            string consolAccountCD) => FunctionsHelper.RunAsTask(connectionName, async ctxt => await GLHelperFactory(ctxt).GetConsolAccountList(ctxt.WorkbookOptions, consolAccountCD), consolAccountCD);

        /// <summary>
        /// Returns the account's Description. The `?? string.Empty` matters: if the lambda returned
        /// null, GetFromCache would treat a found account exactly like a missing one and return the
        /// not-found message.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountNameHint),
            Name = "ACCOUNTNAME",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015174292-ACCOUNTNAME")]
        public static object AccountName(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionAccountCodeHint),
                Name = nameof(Resources.FunctionArgumentAccount))]
            string accountCD) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => GetFromCache<Account>(ctxt, accountCD, Resources.FunctionArgumentAccount, Resources.AccountNotFound, a => a.Description ?? string.Empty), accountCD);

        /// <summary>
        /// Performs the same three steps as GetFromCache (check the argument, read the cache, map
        /// the entity), written out inline for subaccounts.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionSubAccountNameHint),
            Name = "SUBACCOUNTNAME",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360030560592-SUBACCOUNTNAME-function")]
        public static object SubAccountName(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionSubAccountCodeHint),
                Name = nameof(Resources.FunctionArgumentSubaccount))]
            string subaccountCD) =>
            FunctionsHelper.RunAsTask(connectionName, async ctxt =>
            {
                // The check runs first, so a blank code is handled by IEnsureArgumentSpecified
                // before the cache is queried. This service comes from the root Common.Container,
                // not from the connection scope.
                Common.Container.Resolve<IEnsureArgumentSpecified>().EnsureSpecified(FunctionArgument.Create(subaccountCD, Resources.FunctionArgumentSubaccount));

                // The raw subaccountCD string is the cache key, so a code that differs only in
                // spacing or case is a different key.
                var subaccount = await CacheFactory<Subaccount>(ctxt).GetAsync(subaccountCD);

                // A missing subaccount yields the localized not-found message, with subaccountCD
                // as the first format argument.
                if (subaccount == null)
                    return string.Format(Resources.SubAccountNotFound, subaccountCD);

                // A found subaccount with no description returns an empty string, which keeps it
                // distinct from the not-found message.
                return subaccount.Description ?? string.Empty;
            }, subaccountCD);

        /// <summary>
        /// Maps stored account type codes to localized display text. Like AccountName, it goes
        /// through GetFromCache, so a missing account yields the not-found message.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountTypeHint),
            Name = "ACCOUNTTYPE",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015380611-ACCOUNTTYPE")]
        public static object AccountType(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionAccountCodeHint),
                Name = nameof(Resources.FunctionArgumentAccount))]
            string accountCD) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => GetFromCache<Account>(ctxt, accountCD, Resources.FunctionArgumentAccount, Resources.AccountNotFound, a =>
            {
                // The C# switch on a string is case-sensitive. A stored "asset" in lower case
                // therefore does not match "Asset" and falls through to the default branch
                // unchanged.
                switch (a.Type)
                {
                    // Each of the four recognised codes maps to its own resource string, so the
                    // displayed text follows the add-in's current resource culture.
                    case "Asset":
                        return Resources.AccountTypeAsset;

                    case "Liability":
                        return Resources.AccountTypeLiability;

                    case "Income":
                        return Resources.AccountTypeIncome;

                    case "Expense":
                        return Resources.AccountTypeExpense;

                    // Any other code, for example "X", is returned as "X" without translation.
                    default:
                        // If Type is null, this returns null and GetFromCache replaces it with the
                        // not-found message, even though the account exists. There is no `??
                        // string.Empty` guard in this lambda.
                        return a.Type;
                }
            }), accountCD);  

        /// <summary>
        /// Asks GLHelper for turnover over the From to To range. Ledger, class, account, subaccount
        /// and branch are passed as raw strings, while the dates and post status stay raw Excel
        /// objects wrapped with their display names, so no conversion happens here. Subaccount,
        /// branch and post status carry ExcelOptionalArgument.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountTurnoverHint),
            Name = "ACCOUNTTURNOVER",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015404211-ACCOUNTTURNOVER")]
        public static object AccountTurnover(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionLedgerHint),
                Name = nameof(Resources.FunctionArgumentLedger))]
            string ledger,
            [ExcelArgument(
                nameof(Resources.FunctionAccountClassHint),
                Name = nameof(Resources.FunctionArgumentAccountClass))]
            string accountClass,
            [ExcelArgument(
                nameof(Resources.FunctionAccountHint),
                Name = nameof(Resources.FunctionArgumentAccount))]
            string account,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionSubAccountHint),
                Name = nameof(Resources.FunctionArgumentSubaccount))]
            string subaccount,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionBranchHint),
                Name = nameof(Resources.FunctionArgumentBranch))]
            string branch,
            [ExcelArgument
            (
                nameof(Resources.FunctionFromHint),
                Name = nameof(Resources.FunctionArgumentFrom)
            )]
            object from,
            [ExcelArgument(
                nameof(Resources.FunctionToHint),
                Name = nameof(Resources.FunctionArgumentTo))]
            object to,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionPostStatusHint),
                Name = nameof(Resources.FunctionPostStatus))]
            object postStatus) =>
            FunctionsHelper.RunAsTask(connectionName,
                ctxt => GLHelperFactory(ctxt).GetAccountBalanceAsync(ctxt.WorkbookOptions,
                    BalanceType.Turnover,
                    new AccountBalanceArguments
                    {
                        Ledger = ledger,
                        AccountClass = accountClass,
                        Account = account,
                        Subaccount = subaccount,
                        Branch = branch,
                        From = FunctionArgument.Create(@from, Resources.FunctionArgumentFrom),
                        To = FunctionArgument.Create(to, Resources.FunctionArgumentTo),
                        PostStatus = FunctionArgument.Create(postStatus, Resources.FunctionPostStatus)
                    }), ledger, accountClass, account, subaccount, branch, from, to, postStatus);

        /// <summary>
        /// Identical to AccountTurnover except that it passes BalanceType.Debit. A change to the
        /// argument set must be repeated across all five balance functions to keep them consistent.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountTotalDebitsHint),
            Name = "ACCOUNTTOTALDEBITS",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015210132-ACCOUNTTOTALDEBITS")]
        public static object AccountTotalDebits(
            [ExcelArgument(nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionLedgerHint),
                Name = nameof(Resources.FunctionArgumentLedger))]
            string ledger,
            [ExcelArgument(
                nameof(Resources.FunctionAccountClassHint),
                Name = nameof(Resources.FunctionArgumentAccountClass))]
            string accountClass,
            [ExcelArgument(
                nameof(Resources.FunctionAccountHint),
                Name = nameof(Resources.FunctionArgumentAccount))]
            string account,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionSubAccountHint),
                Name = nameof(Resources.FunctionArgumentSubaccount))]
            string subaccount,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionBranchHint),
                Name = nameof(Resources.FunctionArgumentBranch))]
            string branch,
            [ExcelArgument
            (
                nameof(Resources.FunctionFromHint),
                Name = nameof(Resources.FunctionArgumentFrom)
            )]
            object from,
            [ExcelArgument(
                nameof(Resources.FunctionToHint),
                Name = nameof(Resources.FunctionArgumentTo))]
            object to,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionPostStatusHint),
                Name = nameof(Resources.FunctionPostStatus))]
            object postStatus) =>
            FunctionsHelper.RunAsTask(connectionName,
                ctxt => GLHelperFactory(ctxt).GetAccountBalanceAsync(ctxt.WorkbookOptions,
                    BalanceType.Debit,
                    new AccountBalanceArguments
                    {
                        Ledger = ledger,
                        AccountClass = accountClass,
                        Account = account,
                        Subaccount = subaccount,
                        Branch = branch,
                        From = FunctionArgument.Create(@from, Resources.FunctionArgumentFrom),
                        To = FunctionArgument.Create(to, Resources.FunctionArgumentTo),
                        PostStatus = FunctionArgument.Create(postStatus, Resources.FunctionPostStatus)
                    }), ledger, accountClass, account, subaccount, branch, from, to, postStatus);

        /// <summary>
        /// Identical to AccountTotalDebits except that it passes BalanceType.Credit. From and To
        /// are still independent arguments, unlike the beginning and ending balance functions.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountTotalCreditsHint),
            Name = "ACCOUNTTOTALCREDITS",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015210152-ACCOUNTTOTALCREDITS")]
        public static object AccountTotalCredits(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionLedgerHint),
                Name = nameof(Resources.FunctionArgumentLedger))]
            string ledger,
            [ExcelArgument(
                nameof(Resources.FunctionAccountClassHint),
                Name = nameof(Resources.FunctionArgumentAccountClass))]
            string accountClass,
            [ExcelArgument(
                nameof(Resources.FunctionAccountHint),
                Name = nameof(Resources.FunctionArgumentAccount))]
            string account,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionSubAccountHint),
                Name = nameof(Resources.FunctionArgumentSubaccount))]
            string subaccount,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionBranchHint),
                Name = nameof(Resources.FunctionArgumentBranch))]
            string branch,
            [ExcelArgument
            (
                nameof(Resources.FunctionFromHint),
                Name = nameof(Resources.FunctionArgumentFrom)
            )]
            object from,
            [ExcelArgument(
                nameof(Resources.FunctionToHint),
                Name = nameof(Resources.FunctionArgumentTo))]
            object to,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionPostStatusHint),
                Name = nameof(Resources.FunctionPostStatus))]
            object postStatus) =>
            FunctionsHelper.RunAsTask(connectionName,
                ctxt => GLHelperFactory(ctxt).GetAccountBalanceAsync(ctxt.WorkbookOptions,
                    BalanceType.Credit,
                    new AccountBalanceArguments
                    {
                        Ledger = ledger,
                        AccountClass = accountClass,
                        Account = account,
                        Subaccount = subaccount,
                        Branch = branch,
                        From = FunctionArgument.Create(@from, Resources.FunctionArgumentFrom),
                        To = FunctionArgument.Create(to, Resources.FunctionArgumentTo),
                        PostStatus = FunctionArgument.Create(postStatus, Resources.FunctionPostStatus)
                    }), ledger, accountClass, account, subaccount, branch, from, to, postStatus);

        /// <summary>
        /// Takes a single asOf value and uses it for both From and To, each wrapped under the AsOf
        /// argument name so that any message refers to the one argument the user actually entered.
        /// BalanceType.BeginningBalance is what tells GLHelper which point-in-time figure to
        /// return.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountBeginningBalanceHint),
            Name = "ACCOUNTBEGINNINGBALANCE",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015210172-ACCOUNTBEGINNINGBALANCE")]
        public static object AccountBeginningBalance(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionLedgerHint),
                Name = nameof(Resources.FunctionArgumentLedger))]
            string ledger,
            [ExcelArgument(
                nameof(Resources.FunctionAccountClassHint),
                Name = nameof(Resources.FunctionArgumentAccountClass))]
            string accountClass,
            [ExcelArgument(
                nameof(Resources.FunctionAccountHint),
                Name = nameof(Resources.FunctionArgumentAccount))]
            string account,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionSubAccountHint),
                Name = nameof(Resources.FunctionArgumentSubaccount))]
            string subaccount,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionBranchHint),
                Name = nameof(Resources.FunctionArgumentBranch))]
            string branch,
            [ExcelArgument(
                nameof(Resources.FunctionAsOfHint),
                Name = nameof(Resources.FunctionArgumentAsOf))]
            object asOf,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionPostStatusHint),
                Name = nameof(Resources.FunctionPostStatus))]
            object postStatus) =>
            FunctionsHelper.RunAsTask(connectionName,
                ctxt => GLHelperFactory(ctxt).GetAccountBalanceAsync(ctxt.WorkbookOptions,
                    BalanceType.BeginningBalance,
                    new AccountBalanceArguments
                    {
                        Ledger = ledger,
                        AccountClass = accountClass,
                        Account = account,
                        Subaccount = subaccount,
                        Branch = branch,
                        From = FunctionArgument.Create(asOf, Resources.FunctionArgumentAsOf),
                        To = FunctionArgument.Create(asOf, Resources.FunctionArgumentAsOf),
                        PostStatus = FunctionArgument.Create(postStatus, Resources.FunctionPostStatus)
                    }), ledger, accountClass, account, subaccount, branch, asOf, postStatus);

        /// <summary>
        /// Mirrors AccountBeginningBalance: asOf fills both ends of the range, and only
        /// BalanceType.EndingBalance differs. The computation's trailing argument list likewise
        /// repeats asOf once rather than listing from and to.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountEndingBalanceHint),
            Name = "ACCOUNTENDINGBALANCE",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015210192-ACCOUNTENDINGBALANCE")]
        public static object AccountEndingBalance(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionLedgerHint),
                Name = nameof(Resources.FunctionArgumentLedger))]
            string ledger,
            [ExcelArgument(
                nameof(Resources.FunctionAccountClassHint),
                Name = nameof(Resources.FunctionArgumentAccountClass))]
            string accountClass,
            [ExcelArgument(
                nameof(Resources.FunctionAccountHint),
                Name = nameof(Resources.FunctionArgumentAccount))]
            string account,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionSubAccountHint),
                Name = nameof(Resources.FunctionArgumentSubaccount))]
            string subaccount,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionBranchHint),
                Name = nameof(Resources.FunctionArgumentBranch))]
            string branch,
            [ExcelArgument(
                nameof(Resources.FunctionAsOfHint),
                Name = nameof(Resources.FunctionArgumentAsOf))]
            object asOf,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionPostStatusHint),
                Name = nameof(Resources.FunctionPostStatus))]
            object postStatus) =>
            FunctionsHelper.RunAsTask(connectionName,
                ctxt => GLHelperFactory(ctxt).GetAccountBalanceAsync(ctxt.WorkbookOptions,
                    BalanceType.EndingBalance,
                    new AccountBalanceArguments
                    {
                        Ledger = ledger,
                        AccountClass = accountClass,
                        Account = account,
                        Subaccount = subaccount,
                        Branch = branch,
                        From = FunctionArgument.Create(asOf, Resources.FunctionArgumentAsOf),
                        To = FunctionArgument.Create(asOf, Resources.FunctionArgumentAsOf),
                        PostStatus = FunctionArgument.Create(postStatus, Resources.FunctionPostStatus)
                    }), ledger, accountClass, account, subaccount, branch, asOf, postStatus);     

        /// <summary>
        /// Looks up the branch by code in the Branch cache and returns BranchName. A null name
        /// becomes an empty string so that it is not reported as a missing branch.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionBranchNameHint),
            Name = "BRANCHNAME",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015404351-BRANCHNAME")]
        public static object BranchName(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionBranchCodeHint),
                Name = nameof(Resources.FunctionArgumentBranch))]
            string branchCD) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => GetFromCache<Branch>(ctxt, branchCD, Resources.FunctionArgumentBranch, Resources.BranchNotFound, b => b.BranchName ?? string.Empty), branchCD);

        /// <summary>
        /// Company is optional and is forwarded to GLHelper.GetBranchList as received, possibly
        /// null, with no check here.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionBranchListHint),
            Name = "BRANCHLIST",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015404371-BRANCHLIST")]
        public static object BranchList(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelOptionalArgument(
                nameof(Resources.FunctionCompanyHint),
                Name = nameof(Resources.FunctionArgumentCompany))]
            string company) =>
            FunctionsHelper.RunAsTask(connectionName,
                ctxt => GLHelperFactory(ctxt).GetBranchList(ctxt.WorkbookOptions, company), company);

        /// <summary>
        /// Delegates to a dedicated function computer instead of GLHelper. The account class ID is
        /// wrapped with its argument name and not otherwise validated in this method.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountClassListHint),
            Name = "ACCOUNTCLASSLIST",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360040246852-ACCOUNTCLASSLIST")]
        public static object AccountClassList(
            [ExcelArgument(nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionAccountClassCodeHint),
                Name = nameof(Resources.FunctionArgumentAccountClass))]
            string accountClassID) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt =>
            {
                // Autofac's TypedParameter hands the workbook options to the computer's
                // constructor by type. Each call therefore gets a computer bound to the calling
                // workbook's options instead of receiving them per call.
                var function = Common.GetConnectionScope(ctxt.Connection).Context.Resolve<IAccountClassListFunctionComputer>(TypedParameter.From(ctxt.WorkbookOptions));

                // The computer's task is returned without awaiting it, so the lambda itself is not
                // async, and RunAsTask receives the task directly.
                return function.ComputeAsync(FunctionArgument.Create(accountClassID, Resources.FunctionArgumentAccountClass));
            }, accountClassID);    

        /// <summary>
        /// Looks up the account class by ID and returns its Description, with a null description
        /// mapped to an empty string so it is not reported as not found.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountClassNameHint),
            Name = "ACCOUNTCLASSNAME",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015404391-ACCOUNTCLASSNAME")]
        public static object AccountClassName(
            [ExcelArgument(nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionAccountClassCodeHint),
                Name = nameof(Resources.FunctionArgumentAccountClass))]
            string accountClassID) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => GetFromCache<AccountClass>(ctxt, accountClassID, Resources.FunctionArgumentAccountClass, Resources.AccountClassNotFound, ac => ac.Description ?? string.Empty), accountClassID);  

        /// <summary>
        /// Calls the two-type-parameter GetFromCache directly, so there is no not-found message. A
        /// missing account, or one whose AccountClass is null, yields null.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionAccountClassByAccountCodeHint),
            Name = "ACCOUNTCLASS",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360020920412-ACCOUNTCLASS")]
        public static object AccountClass(
            [ExcelArgument(nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName, 
            [ExcelArgument(
                nameof(Resources.FunctionAccountCodeHint),
                Name = nameof(Resources.FunctionArgumentAccount))]
            string accountCD) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => GetFromCache<Account, string>(ctxt, accountCD, Resources.FunctionArgumentAccount, a => a.AccountClass), accountCD);

        /// <summary>
        /// Returns the period's StartDate as DateTime?. Because it uses the overload without a
        /// not-found format, an unknown period yields null rather than a message.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionFinancialPeriodStartDateHint),
            Name = "FINANCIALPERIODSTARTDATE",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015404411-FINANCIALPERIODSTARTDATE")]
        public static object FinancialPeriodStartDate(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionFinancialPeriodHint),
                Name = nameof(Resources.FunctionArgumentPeriod))]
            string period) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => GetFromCache<FinPeriod, DateTime?>(ctxt, period, Resources.FunctionArgumentPeriod, f => f.StartDate), period);

        /// <summary>
        /// Returns the day before the stored EndDate, keeping its time of day. If EndDate is stored
        /// as the first day of the next period, the cell shows the last day of this one. An unknown
        /// period yields null, as in FinancialPeriodStartDate.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionFinancialPeriodEndDateHint),
            Name = "FINANCIALPERIODENDDATE",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015404431-FINANCIALPERIODENDDATE")]
        public static object FinancialPeriodEndDate(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionFinancialPeriodHint),
                Name = nameof(Resources.FunctionArgumentPeriod))]
            string period) =>
            FunctionsHelper.RunAsTask(connectionName, ctxt => GetFromCache<FinPeriod, DateTime?>(ctxt, period, Resources.FunctionArgumentPeriod, f => f.EndDate.AddDays(-1)), period);

        /// <summary>
        /// Wraps the generic lookup for string results. Null from either source, a missing entity
        /// or a mapper that returns null, is turned into the not-found message with argumentValue
        /// as format argument zero. For example, an unknown account code is inserted into the
        /// account-not-found format.
        /// </summary>
        private static async Task<string> GetFromCache<T>(IFunctionComputationContext context, string argumentValue,
            string argumentName, string notFoundFormat, Func<T, string> func)
            where T : IEntityWithLastModifiedDateTime =>
            await GetFromCache<T, string>(context, argumentValue, argumentName, func).ConfigureAwait(false) ??
            string.Format(notFoundFormat, argumentValue);

        /// <summary>
        /// Validates the argument, reads the entity from its typed cache and applies the mapper
        /// only when the entity was found. Otherwise it returns default(TResult), which is null for
        /// both string and DateTime?, the two result types used in this class.
        /// </summary>
        private static async Task<TResult> GetFromCache<T, TResult>(IFunctionComputationContext context,
            string argumentValue,
            string argumentName, Func<T, TResult> func)
            where T : IEntityWithLastModifiedDateTime
        {
            // The check runs before the cache is resolved, so a blank argument never reaches the
            // cache. The validator is taken from the root container, not from the connection
            // scope.
            Common.Container.Resolve<IEnsureArgumentSpecified>().EnsureSpecified(FunctionArgument.Create(argumentValue, argumentName));

            // ConfigureAwait(false) lets the continuation run without returning to the captured
            // context. The cache is resolved from the scope of the context's own connection, keyed
            // by the raw argument string.
            var e = await CacheFactory<T>(context).GetAsync(argumentValue).ConfigureAwait(false);

            // The mapper is called only with a non-null entity, so the lambdas above can read
            // entity members without their own null checks.
            return e != null ? func(e) : default;
        }

        /// <summary>
        /// Converts the date argument inside the task and then asks the period helper for the
        /// period that contains it.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionFinancialPeriodByDateHint),
            Name = "FINANCIALPERIODBYDATE",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015404451-FINANCIALPERIODBYDATE")]
        public static object FinancialPeriodByDate(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName, 
            [ExcelArgument(
                nameof(Resources.FunctionDateHint),
                Name = nameof(Resources.FunctionArgumentDate))]
            object dateArgument) =>
            FunctionsHelper.RunAsTask(connectionName, async ctxt =>
            {
                // The date stays a raw object until this point. The coercer receives the argument
                // name so that what it reports about a bad value can name the Date argument. The
                // result is nullable, and it is passed on unchanged.
                var date = CoerceExcelParameterFactory(ctxt).CoerceToNullableDateTime(dateArgument, Resources.FunctionArgumentDate);

                // The possibly null date is handed straight to GetFinPeriodByDate. What a null
                // date produces is decided there, not in this method.
                return await FinancialPeriodHelperFactory(ctxt).GetFinPeriodByDate(date);
            }, dateArgument);  

        /// <summary>
        /// The year is declared as int, so ExcelDna converts it before the method runs, while the
        /// period number arrives as a raw object and is converted inside the task.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.FunctionFinancialPeriodForYearHint),
            Name = "FINANCIALPERIOD",
            Category = nameof(Resources.FunctionGLCategoryHint),
            HelpTopic = "https://help.example/hc/articles/360015210232-FINANCIALPERIOD")]
        public static object FinancialPeriod(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelArgument(
                nameof(Resources.FunctionYearHint),
                Name = nameof(Resources.FunctionArgumentYear))]
            int year,
            [ExcelArgument(
                nameof(Resources.FunctionPeriodNumberHint),
                Name = nameof(Resources.FunctionArgumentPeriodNumber))]
            object periodNumberParam) =>
        FunctionsHelper.RunAsTask(connectionName, async ctxt =>
        {
            // Coerces the period number to int?, naming the PeriodNumber argument for any problem
            // the coercer reports.
            var periodNumber = CoerceExcelParameterFactory(ctxt).CoerceToNullableInt(periodNumberParam, Resources.FunctionArgumentPeriodNumber);

            // Passes the year and the nullable period number to GetFinPeriod, which alone decides
            // how a null number is handled.
            return await FinancialPeriodHelperFactory(ctxt).GetFinPeriod(year, periodNumber);
        }, year, periodNumberParam);

        /// <summary>
        /// Registered under the list-functions category rather than the general-ledger one. Both
        /// period bounds are optional strings passed through unchanged, and the flag and sort order
        /// stay raw Excel values until the computer interprets them.
        /// </summary>
        [ExcelFunction(
            nameof(Resources.ReturnsAllFinancialPeriodIdsInInterval),
            Name = "FINANCIALPERIODLIST",
            Category = nameof(Resources.P0ListFunctions),
            HelpTopic = "https://help.example/hc/articles/360046135732")]
        public static object FinancialPeriodList(
            [ExcelArgument(
                nameof(Resources.FunctionConnectionParameterHint),
                Name = nameof(Resources.FunctionArgumentConnection))]
            string connectionName,
            [ExcelOptionalArgument(
                nameof(Resources.StartFinancialPeriodInclusive),
                Name = nameof(Resources.FunctionArgumentInclusiveStartPeriod))]
            string startPeriod,
            [ExcelOptionalArgument(
                nameof(Resources.EndFinancialPeriodInclusive),
                Name = nameof(Resources.FunctionArgumentInclusiveEndPeriod))]
            string endPeriod,
            [ExcelOptionalArgument(
                nameof(Resources.OptionalValueIndicatingWhetherAdjustmentPeriodsReturnedTrueByDefault),
                Name = nameof(Resources.FunctionArgumentShouldIncludeAdjustmentPeriods))]
            object shouldIncludeAdjustmentPeriodsAsObject,
            [ExcelOptionalArgument(
                nameof(Resources.OrderInWhichFinancialPeriodsWillBeDisplayedDefaultAscending),
                Name = nameof(Resources.FunctionArgumentSortOrder))]
            object sortOrderAsObject
            ) => FunctionsHelper.RunAsTask(
            connectionName,
            info =>
            {
                // Resolved from the connection scope without a TypedParameter, unlike the account
                // class list computer, so no workbook options are injected here. The interface is
                // fully qualified with its namespace.
                var function = Common
                                .GetConnectionScope(info.Connection)
                                .Context
                                .Resolve<Functions.GeneralLedger.IFinancialPeriodListFunctionComputer>();

                // The adjustment flag and the sort order are wrapped with their argument names,
                // while the start and end periods go in as plain strings. The computer's task is
                // returned directly to RunAsTask without being awaited.
                return function.ComputeAsync(startPeriod, endPeriod,
                    FunctionArgument.Create(shouldIncludeAdjustmentPeriodsAsObject, Resources.FunctionArgumentShouldIncludeAdjustmentPeriods),
                    FunctionArgument.Create(sortOrderAsObject, Resources.FunctionArgumentSortOrder)
                );
            }, startPeriod, endPeriod, shouldIncludeAdjustmentPeriodsAsObject, sortOrderAsObject);  
    }
}
