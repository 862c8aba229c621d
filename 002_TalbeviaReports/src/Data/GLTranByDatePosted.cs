namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

/// <summary>
/// General ledger activity summed per ledger, branch, account, subaccount, financial period and
/// transaction date, cached locally. Balances between two dates inside one period are worked out
/// from it; the Unposted columns hold the unposted activity apart from the posted figures.
/// </summary>
[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-GLTranByDatePosted", Module = "GL" )]
[Cache]
public class GLTranByDatePosted
{
    [Indexed( Name = "GLTranByDatePosted_UK", Unique = true, Order = 1 )]
    public int LedgerID { get; set; }

    [Indexed( Name = "GLTranByDatePosted_UK", Unique = true, Order = 2 )]
    public int BranchID { get; set; }

    [Indexed( Name = "GLTranByDatePosted_UK", Unique = true, Order = 3 )]
    public int AccountID { get; set; }

    [Indexed( Name = "GLTranByDatePosted_UK", Unique = true, Order = 4 )]
    public int SubaccountID { get; set; }

    [Indexed( Name = "GLTranByDatePosted_UK", Unique = true, Order = 5 )]
    public string FinPeriodID { get; set; }

    [Indexed( Name = "GLTranByDatePosted_UK", Unique = true, Order = 6 )]
    public DateTime TranDate { get; set; }

    public decimal DebitAmt { get; set; }
    public decimal CreditAmt { get; set; }
    public decimal CuryDebitAmt { get; set; }
    public decimal CuryCreditAmt { get; set; }

    public decimal DebitAmtUnposted { get; set; }
    public decimal CreditAmtUnposted { get; set; }
    public decimal CuryDebitAmtUnposted { get; set; }
    public decimal CuryCreditAmtUnposted { get; set; }
}
}
