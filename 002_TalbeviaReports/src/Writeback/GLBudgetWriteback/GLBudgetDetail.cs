/*
 * One budget row: account, subaccount, total amount and optional per-period amounts.
 */
namespace Talbevia.Reports.Writeback.GLBudgetWriteback
{
    internal class GLBudgetDetail
    {
        public string Account { get; set; }

        public string Subaccount { get; set; }

        public decimal Amount { get; set; }

        public decimal[] AmountByPeriod { get; set; }
    }
}
