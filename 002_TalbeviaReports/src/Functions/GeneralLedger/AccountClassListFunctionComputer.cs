using System;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Data;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.Functions.Common;
using Talbevia.Reports.GeneralLedger;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Ranges;
using Talbevia.Reports.Service;

namespace Talbevia.Reports.Functions.GeneralLedger
{
    /// <summary>
    /// Lists the codes of the accounts whose class is in the account class range, sorted and
    /// joined by the range union character, the accounts of a subtracted class marked with the
    /// subtraction character, so that the list can be passed on as an account range.
    /// </summary>
    public class AccountClassListFunctionComputer : IAccountClassListFunctionComputer
    {
        private readonly WorkbookOptions _workbookOptions;
        private readonly ICache<string, Account> _accounts;
        private readonly IGetItemsInRange<AccountClass> _accountClassesInRange;
        private readonly IFilterAndMarkAccountsForSubtractionByClass _filterAndMarkAccountsForSubtractionByClass;
        private readonly IEnsureArgumentSpecified _ensureArgumentSpecified;

        public AccountClassListFunctionComputer(WorkbookOptions workbookOptions,
            ICache<string, Account> accounts,
            IGetItemsInRange<AccountClass> accountClassesInRange,
            IFilterAndMarkAccountsForSubtractionByClass filterAndMarkAccountsForSubtractionByClass,
            IEnsureArgumentSpecified ensureArgumentSpecified)
        {
            _workbookOptions = workbookOptions;
            _accounts = accounts;
            _accountClassesInRange = accountClassesInRange;
            _filterAndMarkAccountsForSubtractionByClass = filterAndMarkAccountsForSubtractionByClass;
            _ensureArgumentSpecified = ensureArgumentSpecified;
        }

        public async Task<object> ComputeAsync(IFunctionArgument<string> accountClass)
        {
            _ensureArgumentSpecified.EnsureSpecified(accountClass);

            var accountClasses = await _accountClassesInRange.GetItemsInRange(accountClass.Value);
            await _accounts.WarmupAsync();
            var accounts = _filterAndMarkAccountsForSubtractionByClass.FilterAndMarkForSubtractionIfNeeded(
                _accounts.Values.Select(account => new RangeItem<Account>(account, false)), accountClasses).ToList();

            if (!accounts.Any())
            {
                if (!_workbookOptions.IgnoreNoMatchRange)
                    throw new ArgumentException(string.Format(Resources.NoMatchedAccountClass, accountClass.Value));

                return string.Empty;
            }

            return string.Join(RangeConstants.RangeUnionChar.ToString(), accounts
                .Select(account => (code: account.Value.AccountCD.TrimEnd(), account.ShouldSubtract))
                .OrderBy(account => account.code)
                .Select(account => account.ShouldSubtract ? RangeConstants.RangeSubstractionChar + account.code : account.code));
        }
    }
}
