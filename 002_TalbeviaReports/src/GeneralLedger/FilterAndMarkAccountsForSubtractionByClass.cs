/*
 * Keeps only accounts whose class appears in a given list of account classes, matching class codes
 * case-insensitively, and marks accounts of classes flagged for subtraction.
 */
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Data;
using Talbevia.Reports.Ranges;

namespace Talbevia.Reports.GeneralLedger
{
    public class FilterAndMarkAccountsForSubtractionByClass : IFilterAndMarkAccountsForSubtractionByClass
    {
        public IEnumerable<RangeItem<Account>> FilterAndMarkForSubtractionIfNeeded(IEnumerable<RangeItem<Account>> accounts,
            IEnumerable<RangeItem<AccountClass>> accountClasses)
        {
            // A null class list disables filtering entirely, returning the accounts as given,
            // whereas an empty list yields no accounts.
            if (accountClasses == null)
                return accounts;

            // Keys are lower-cased for case-insensitive matching; two class codes differing only
            // in case make ToDictionary throw ArgumentException.
            var accountClassesDictionary = accountClasses.ToDictionary(x => x.Value.AccountClassCD.ToLowerInvariant());

            // Accounts without a class, or whose class is not in the list, are dropped.
            var accountsAndMatchingAccountClasses = accounts.Select(account => new
                {
                    Account = account,
                    AccountClass = account.Value.AccountClass?.ToLowerInvariant()
                })
                .Where(pair => pair.AccountClass != null && accountClassesDictionary.ContainsKey(pair.AccountClass));

            // Accounts of a class with ShouldSubtract set are rebuilt with true as the second
            // constructor argument; others keep their original item.
            return accountsAndMatchingAccountClasses.Select(pair
                => accountClassesDictionary[pair.AccountClass].ShouldSubtract
                    ? new RangeItem<Account>(pair.Account.Value, true)
                    : pair.Account);
        }
    }
}
