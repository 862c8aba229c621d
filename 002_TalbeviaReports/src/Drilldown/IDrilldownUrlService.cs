/*
 * Builds a transactions URL string from drilldown data plus branch, ledger, account, subaccount
 * and post status.
 */
using Talbevia.Reports.Data;

namespace Talbevia.Reports.Drilldown
{
public interface IDrilldownUrlService
{
string GetTransactionsUrlByGLHistory( DrilldownData data , Branch branch , Ledger ledger , Account account , Subaccount subaccount , PostStatus postStatus );
}
}
