/*
 * Row type for cost codes tagged with module PM, keyed by CostCodeID, with a CostCodeCD that is
 * unique case-insensitively.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-CostCodes", Module = "PM" )]
[Cache]
public class CostCode : IEntityWithLastModifiedDateTime
{
    [PrimaryKey]
    public int CostCodeID { get; set; }

    [Collation( "NOCASE" )]
    [Indexed( Name = "CostCode_UK", Unique = true, Order = 1 )]
    public string CostCodeCD { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Default is a plain stored flag, and nothing here limits how many rows may set it.
    /// </summary>
    public bool Default { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
