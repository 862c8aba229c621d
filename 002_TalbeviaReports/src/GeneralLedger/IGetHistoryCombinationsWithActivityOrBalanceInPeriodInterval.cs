using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.GeneralLedger
{
    public interface IGetHistoryCombinationsWithActivityOrBalanceInPeriodInterval
    {
        /// <summary>
        /// The tuple set holds each ledger, branch, account and subaccount combination at most
        /// once. Both period bounds are inclusive.
        /// </summary>
        Task<ISet<(string ledger, string branch, string account, string subaccount)>> GetAsync(string ledgerRange, string branchRange, string accountRange, string subaccountRange, string startPeriodInclusive, string endPeriodInclusive, bool shouldIncludeInactive);
    }
}
