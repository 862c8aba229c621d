/*
 * Picks the source of suggestions for the argument currently being edited, based on the current
 * function name, argument name and connection. Lists that do not depend on a connection
 * (connections, sort orders, post statuses, and the empty fallback) are resolved from the global
 * scope. Lists of ledger data such as branches, accounts, periods or inquiries are resolved from
 * the scope of the current connection. Any case without a matching rule gets the zero-values
 * provider rather than null, so callers always receive a source.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
    using System;
    using Autofac;
    using Talbevia.Reports.ExcelInterop.IntelliSense.Listeners;
    using Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders;
    using Talbevia.Reports.Properties;
    using Talbevia.Reports.Service;
    using System.Linq;
    using Talbevia.Reports.ExcelInterop.Connection;
    using Talbevia.Reports.Util;
    using Talbevia.Reports.Core.Util;

    public class GetPotentialArgumentValuesFactory : IGetPotentialArgumentValuesFactory
    {
        private readonly IConnectionContext _connectionContext;
        private readonly IFunctionContext _functionContext;
        private readonly IArgumentContext _argumentContext;
        private readonly IGlobalScopeResolver _globalScopeResolver;
        private readonly IConnectionScopeResolver _connectionScopeResolver;

        public GetPotentialArgumentValuesFactory(
            IConnectionContext connectionContext,
            IFunctionContext functionContext,
            IArgumentContext argumentContext,
            IGlobalScopeResolver globalScopeResolver,
            IConnectionScopeResolver connectionScopeResolver)
        {
            _connectionContext = connectionContext;
            _functionContext = functionContext;
            _argumentContext = argumentContext;
            _globalScopeResolver = globalScopeResolver;
            _connectionScopeResolver = connectionScopeResolver;
        }

        public IGetPotentialArgumentValues Create()
        {
            // The three context values are read once, so every rule below sees the same snapshot.
            var connection = _connectionContext.Connection;
            var functionName = _functionContext.CurrentFunctionName;
            var argumentName = _argumentContext.CurrentArgumentName;

            // Without a known function and argument there is nothing to match, so the empty
            // provider is used.
            if(functionName is null || argumentName is null)
            {
                return _globalScopeResolver.Resolve<IGetZeroPotentialArgumentValues>();
            }

            // Arms are tried in order, and argument names are compared with the resource strings
            // by ordinal, case-sensitive ==. The three connection-independent arms come before the
            // `connection is null` arm; every later arm needs the connection, so with no
            // connection they all fall to the empty provider. Range and single variants of branch,
            // ledger, account and subaccount share one source, and all period-like names share the
            // financial-period source. Generic inquiry names apply to any function starting with
            // GI. Filter columns apply only to GIFilter (any case), either for the property-name
            // argument or for a criteria-prefixed argument whose GetNumberAtEnd value is odd, e.g.
            // 1 or 3; an even one falls through to empty.
            return argumentName switch
            {
                _ when argumentName == Resources.FunctionArgumentConnection => _globalScopeResolver.Resolve<IGetPotentialConnections>(),
                _ when argumentName == Resources.FunctionArgumentSortOrder => _globalScopeResolver.Resolve<IGetPotentialSortOrders>(),
                _ when argumentName == Resources.FunctionPostStatus => _globalScopeResolver.Resolve<IGetPotentialPostStatuses>(),
                _ when connection is null => _globalScopeResolver.Resolve<IGetZeroPotentialArgumentValues>(),
                _ when new[] { Resources.FunctionArgumentBranch, Resources.FunctionArgumentBranchRange }.Contains(argumentName) =>
                    _connectionScopeResolver.Resolve<IGetPotentialBranches>(connection),
                _ when new[] { Resources.FunctionArgumentLedger, Resources.FunctionArgumentLedgerRange }.Contains(argumentName) =>
                    _connectionScopeResolver.Resolve<IGetPotentialLedgers>(connection),
                _ when new[] { Resources.FunctionArgumentAccount, Resources.FunctionArgumentAccountRange }.Contains(argumentName) =>
                    _connectionScopeResolver.Resolve<IGetPotentialAccounts>(connection),
                _ when new[] { Resources.FunctionArgumentSubaccount, Resources.FunctionArgumentSubaccountRange }.Contains(argumentName) =>
                    _connectionScopeResolver.Resolve<IGetPotentialSubaccounts>(connection),
                _ when argumentName == Resources.FunctionArgumentAccountClass => _connectionScopeResolver.Resolve<IGetPotentialAccountClasses>(connection),
                _ when new[]
                    {
                        Resources.FunctionArgumentPeriod, Resources.FunctionArgumentFromPeriod, Resources.FunctionArgumentToPeriod,
                        Resources.FunctionArgumentInclusiveStartPeriod, Resources.FunctionArgumentInclusiveEndPeriod, Resources.FunctionArgumentAsOfPeriod,
                        Resources.FunctionArgumentAsOf, Resources.FunctionArgumentFrom, Resources.FunctionArgumentTo
                    }
                    .Contains(argumentName) => _connectionScopeResolver.Resolve<IGetPotentialFinancialPeriods>(connection),
                _ when functionName.StartsWith("GI") && argumentName == Resources.FunctionArgumentGIName => _connectionScopeResolver.Resolve<IGetPotentialGenericInquiries>(connection),
                _ when functionName.Equals("GIFilter", StringComparison.OrdinalIgnoreCase) && (
                    argumentName == Resources.FunctionArgumentGIFilterPropertyName ||
                    argumentName.StartsWith(Resources.FunctionArgumentGIFilterAnotherColumnOrCriteria) && argumentName.GetNumberAtEnd() % 2 != 0) =>
                    _connectionScopeResolver.Resolve<IGetPotentialInquiryFilterColumns>(connection),
                _ => _globalScopeResolver.Resolve<IGetZeroPotentialArgumentValues>()
            };
        }
    }
}
