/*
 * Row type for subaccounts tagged with module GL, keyed by SubaccountID, with an active flag.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-Subaccounts", Module = "GL" )]
[Cache]
public class Subaccount : IEntityWithLastModifiedDateTime, IEntityWithActiveFlag
{
    [PrimaryKey]
    public int SubaccountID { get; set; }

    /// <summary>
    /// SubaccountCD must be unique, ignoring letter case.
    /// </summary>
    [Collation( "NOCASE" )]
    [Indexed( Name = "Subaccount_UK", Unique = true, Order = 1 )]
    public string SubaccountCD { get; set; }

    public bool Active { get; set; }
    public string Description { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
