/*
 * Row type for branches tagged with module GL, keyed by BranchID and carrying an active flag and a
 * last-modified time.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-Branches", Module = "GL" )]
[Cache]
public class Branch : IEntityWithLastModifiedDateTime, IEntityWithActiveFlag
{
    [PrimaryKey]
    public int BranchID { get; set; }

    /// <summary>
    /// NOCASE makes the unique BranchCD index case-insensitive.
    /// </summary>
    [Collation( "NOCASE" )]
    [Indexed( Name = "Branch_UK", Unique = true, Order = 1 )]
    public string BranchCD { get; set; }

    public bool Active { get; set; }
    public string BranchName { get; set; }
    public string Company { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
