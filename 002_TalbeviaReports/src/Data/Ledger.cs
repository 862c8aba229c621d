/*
 * Row type for ledgers tagged with module GL, keyed by LedgerID.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-Ledgers", Module = "GL" )]
[Cache]
public class Ledger : IEntityWithLastModifiedDateTime
{
    [PrimaryKey]
    public int LedgerID { get; set; }

    /// <summary>
    /// LedgerCD is unique case-insensitively and declared with a maximum length of 10.
    /// </summary>
    [Collation( "NOCASE" )]
    [Indexed( Name = "Ledger_UK", Unique = true, Order = 1 )]
    [MaxLength( 10 )]
    public string LedgerCD { get; set; }

    /// <summary>
    /// Description is declared with a maximum length of 60.
    /// </summary>
    [MaxLength( 60 )]
    public string Description { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
