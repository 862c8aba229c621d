/*
 * Cached table holding one row per table name, matched case-insensitively, with a last-modified
 * date and a text timestamp.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[Cache]
internal class Timestamp
{
    [Collation( "NOCASE" )]
    [PrimaryKey]
    public string TableName { get; set; }

    public DateTime LastModifiedDateTime { get; set; }

    public string LastTimestamp { get; set; }
}
}
