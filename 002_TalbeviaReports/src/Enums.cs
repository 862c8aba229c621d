/*
 * Enumerations for balance sources, balance kinds, decryption choice, post status and reminder
 * units.
 */
using System;

namespace Talbevia.Reports
{
    /// <summary>
    /// Internal, so only this assembly can name it; History is 0, Budget 1 and ForecastDetail 2.
    /// </summary>
    internal enum BalanceTable
    {
        History,
        Budget,
        ForecastDetail,
    }

    /// <summary>
    /// Values are numbered implicitly from zero in declaration order, so inserting a member
    /// renumbers every member after it, while appending keeps existing values.
    /// </summary>
    public enum BalanceType
    {
        AmountToInvoice,
        CuryAmountToInvoice,
        BeginningBalance,
        BeginningAmount,
        CuryBeginningAmount,
        BeginningQuantity,
        BudgetAmount,
        CuryBudgetAmount,
        BudgetQuantity,
        ChangeOrderAmount,
        CuryChangeOrderAmount,
        ChangeOrderQuantity,
        CommittedAmount,
        CuryCommittedAmount,
        CommittedInvoicedAmount,
        CuryCommittedInvoicedAmount,
        CommittedInvoicedQuantity,
        CommittedOpenAmount,
        CuryCommittedOpenAmount,
        CommittedOpenQuantity,
        CommittedQuantity,
        CommittedReceivedQuantity,
        CostAtCompletion,
        CuryCostAtCompletion,
        CostToComplete,
        CuryCostToComplete,
        Credit,
        CuryBeginningBalance,
        CuryCredit,
        CuryDebit,
        CuryEndingBalance,
        CuryTurnover,
        Debit,
        EndingBalance,
        EndingAmount,
        CuryEndingAmount,
        EndingQuantity,
        ForecastAmount,
        ForecastQuantity,
        ForecastRevisedAmount,
        ForecastRevisedQuantity,
        RevisedAmount,
        CuryRevisedAmount,
        RevisedQuantity,
        RevisedCommittedAmount,
        CuryRevisedCommittedAmount,
        RevisedCommittedQuantity,
        Turnover,
        TurnoverAmount,
        CuryTurnoverAmount,
        TurnoverQuantity,
    }

    /// <summary>
    /// PreTalbevia5 selects the older decryption method, used for credentials stored in the earlier
    /// format.
    /// </summary>
    internal enum DecryptionStrategy
    {
        Default,
        PreTalbevia5,
    }

    /// <summary>
    /// PostedAndUnposted is Posted | Unposted (1 | 2 = 3), so HasFlag(Posted) and HasFlag(Unposted)
    /// are both true for it, while 0 matches no named value.
    /// </summary>
    [Flags]
    public enum PostStatus
    {
        Posted = 1,
        Unposted = 2,
        PostedAndUnposted = 3,
    }

    /// <summary>
    /// Unit in which a remind-later delay is measured.
    /// </summary>
    internal enum RemindLaterFormat
    {
        Minutes,
        Hours,
        Days,
    }
}
