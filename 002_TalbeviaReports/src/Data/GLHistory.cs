namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

/// <summary>
/// General ledger history per ledger, branch, account, subaccount and financial period, cached
/// locally. The Unposted columns hold the unposted activity apart from the posted figures; the
/// ForPostStatus getters add the two when both are asked for.
/// </summary>
[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-GLHistory",
                  EndpointPre2018R2 = "TalbeviaReportsPro-GLHistoryLegacy",
                  Module = "GL" )]
[Cache]
public class GLHistory : IEntityWithTimestamp, ICloneable
{
    [Indexed( Name = "GLHistory_UK", Unique = true, Order = 1 )]
    public int LedgerID { get; set; }

    [Indexed( Name = "GLHistory_UK", Unique = true, Order = 2 )]
    public int BranchID { get; set; }

    [Indexed( Name = "GLHistory_UK", Unique = true, Order = 3 )]
    public int AccountID { get; set; }

    [Indexed( Name = "GLHistory_UK", Unique = true, Order = 4 )]
    public int SubaccountID { get; set; }

    /// <summary>
    /// Ordinal first, then year: "012024" is the first period of 2024.
    /// </summary>
    [Indexed( Name = "GLHistory_UK", Unique = true, Order = 5 )]
    public string FinPeriodID { get; set; }

    public decimal FinBegBalance { get; set; }
    public decimal FinPtdDebit { get; set; }
    public decimal FinPtdCredit { get; set; }
    public decimal FinYtdBalance { get; set; }

    public decimal CuryFinBegBalance { get; set; }
    public decimal CuryFinPtdDebit { get; set; }
    public decimal CuryFinPtdCredit { get; set; }
    public decimal CuryFinYtdBalance { get; set; }

    public decimal FinBegBalanceUnposted { get; set; }
    public decimal FinPtdDebitUnposted { get; set; }
    public decimal FinPtdCreditUnposted { get; set; }
    public decimal FinYtdBalanceUnposted { get; set; }

    public decimal CuryFinBegBalanceUnposted { get; set; }
    public decimal CuryFinPtdDebitUnposted { get; set; }
    public decimal CuryFinPtdCreditUnposted { get; set; }
    public decimal CuryFinYtdBalanceUnposted { get; set; }

    public string Timestamp { get; set; }

    /// <summary>
    /// True when every amount, posted and unposted, in both currencies, is zero.
    /// </summary>
    [Ignore]
    public bool IsAllZeros => FinBegBalance              == decimal.Zero
                              && FinPtdDebit              == decimal.Zero
                              && FinPtdCredit             == decimal.Zero
                              && FinYtdBalance            == decimal.Zero
                              && CuryFinBegBalance        == decimal.Zero
                              && CuryFinPtdDebit          == decimal.Zero
                              && CuryFinPtdCredit         == decimal.Zero
                              && CuryFinYtdBalance        == decimal.Zero
                              && FinBegBalanceUnposted    == decimal.Zero
                              && FinPtdDebitUnposted      == decimal.Zero
                              && FinPtdCreditUnposted     == decimal.Zero
                              && FinYtdBalanceUnposted    == decimal.Zero
                              && CuryFinBegBalanceUnposted == decimal.Zero
                              && CuryFinPtdDebitUnposted  == decimal.Zero
                              && CuryFinPtdCreditUnposted == decimal.Zero
                              && CuryFinYtdBalanceUnposted == decimal.Zero;

    public decimal GetFinBegBalanceForPostStatus( PostStatus postStatus ) => ForPostStatus( postStatus, FinBegBalance, FinBegBalanceUnposted );
    public decimal GetFinPtdDebitForPostStatus( PostStatus postStatus ) => ForPostStatus( postStatus, FinPtdDebit, FinPtdDebitUnposted );
    public decimal GetFinPtdCreditForPostStatus( PostStatus postStatus ) => ForPostStatus( postStatus, FinPtdCredit, FinPtdCreditUnposted );
    public decimal GetFinYtdBalanceForPostStatus( PostStatus postStatus ) => ForPostStatus( postStatus, FinYtdBalance, FinYtdBalanceUnposted );

    public decimal GetCuryFinBegBalanceForPostStatus( PostStatus postStatus ) => ForPostStatus( postStatus, CuryFinBegBalance, CuryFinBegBalanceUnposted );
    public decimal GetCuryFinPtdDebitForPostStatus( PostStatus postStatus ) => ForPostStatus( postStatus, CuryFinPtdDebit, CuryFinPtdDebitUnposted );
    public decimal GetCuryFinPtdCreditForPostStatus( PostStatus postStatus ) => ForPostStatus( postStatus, CuryFinPtdCredit, CuryFinPtdCreditUnposted );
    public decimal GetCuryFinYtdBalanceForPostStatus( PostStatus postStatus ) => ForPostStatus( postStatus, CuryFinYtdBalance, CuryFinYtdBalanceUnposted );

    /// <summary>
    /// Posted gives the posted figure, Unposted the unposted one, PostedAndUnposted their sum.
    /// </summary>
    private static decimal ForPostStatus( PostStatus postStatus, decimal posted, decimal unposted )
    {
        var amount = decimal.Zero;

        if ( postStatus.HasFlag( PostStatus.Posted ) )
            amount += posted;

        if ( postStatus.HasFlag( PostStatus.Unposted ) )
            amount += unposted;

        return amount;
    }

    /// <summary>
    /// Copies every stored column; the date adjustments and drilldown merges work on such copies
    /// so the cached row is never changed.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }
}
}
