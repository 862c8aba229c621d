/*
 * Row type for accounts tagged with module GL, stored in a SQLite table keyed by the integer
 * AccountID.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-Accounts", Module = "GL" )]
[Cache]
public class Account : IEntityWithLastModifiedDateTime, IEntityWithActiveFlag
{
    [PrimaryKey]
    public int AccountID { get; set; }

    /// <summary>
    /// AccountCD is unique across rows, and NOCASE collation makes the uniqueness check
    /// case-insensitive, so codes differing only in letter case collide.
    /// </summary>
    [Collation( "NOCASE" )]
    [Indexed( Name = "Account_UK", Unique = true, Order = 1 )]
    public string AccountCD { get; set; }

    public bool Active { get; set; }
    public string Description { get; set; }
    public string AccountClass { get; set; }
    public string Type { get; set; }
    public int? AccountGroupID { get; set; }
    public bool IsYtdNetIncAccountID { get; set; }
    public string ConsolAccountCD { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
