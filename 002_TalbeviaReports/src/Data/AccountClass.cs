/*
 * Row type for account classes tagged with module GL, keyed by the text AccountClassCD.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-AccountClasses", Module = "GL" )]
[Cache]
public class AccountClass : IEntityWithLastModifiedDateTime
{
    /// <summary>
    /// Because of NOCASE, keys differing only in letter case count as the same row.
    /// </summary>
    [Collation( "NOCASE" )]
    [PrimaryKey]
    public string AccountClassCD { get; set; }

    public string Type { get; set; }

    public string Description { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
