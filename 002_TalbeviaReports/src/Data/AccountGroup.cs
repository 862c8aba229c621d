/*
 * Row type for account groups tagged with module PM, with an integer primary key, a unique code
 * and an active flag.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-AccountGroups", Module = "PM" )]
[Cache]
public class AccountGroup : IEntityWithLastModifiedDateTime, IEntityWithActiveFlag
{
    [PrimaryKey]
    public int AccountGroupID { get; set; }

    /// <summary>
    /// The unique check on AccountGroupCD ignores letter case because of the NOCASE collation.
    /// </summary>
    [Collation( "NOCASE" )]
    [Indexed( Name = "AccountGroup_UK", Unique = true, Order = 1 )]
    public string AccountGroupCD { get; set; }

    public bool Active { get; set; }
    public string Type { get; set; }
    public string Description { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
