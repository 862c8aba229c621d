/*
 * Shares its parameter list with the accounts-and-subaccounts computer, subaccount range included,
 * and asynchronously returns a 2-D array from the same range strings and period bounds.
 */
using System.Threading.Tasks;

using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports.Functions.RangeExpansion
{
public interface IAccountsWithHistoryFunctionComputer
{
Task< object[ , ] > ComputeAsync( string ledgerRange , string branchRange , string accountRange , string subaccountRange , IFunctionArgument< string > startPeriodInclusive ,
IFunctionArgument< string > endPeriodInclusive , IFunctionArgument< object > shouldIncludeInactive );
}
}
