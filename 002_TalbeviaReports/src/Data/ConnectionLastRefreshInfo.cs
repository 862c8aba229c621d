namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

/// <summary>
/// When the connection's data was last refreshed and by whom, kept as the table's only row in the
/// connection's cache database.
/// </summary>
public class ConnectionLastRefreshInfo
{
    [PrimaryKey]
    public int ID { get; set; }

    public DateTime LastRefreshedUtc { get; set; }

    public string LastRefreshedBy { get; set; }
}
}
