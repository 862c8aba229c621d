/*
 * Row type for projects tagged with module PM, keyed by ProjectID, with a ProjectCD that is unique
 * case-insensitively.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using System.Collections.Generic;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-Projects", Module = "PM" )]
[Cache]
public class Project : IEntityWithLastModifiedDateTime, IEntityWithActiveFlag
{
    [PrimaryKey]
    public int ProjectID { get; set; }

    [Collation( "NOCASE" )]
    [Indexed( Name = "Project_UK", Unique = true, Order = 1 )]
    // ReSharper disable once InconsistentNaming
    public string ProjectCD { get; set; }

    public bool Active { get; set; }
    public string Description { get; set; }
    public string Status { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public string CustomerCD { get; set; }
    public string LocationCD { get; set; }
    public string ProjectManager { get; set; }
    public int? BranchID { get; set; }

    /// <summary>
    /// Ignore keeps Tasks out of the table. It starts as an empty list rather than null and has a
    /// private setter, so callers fill it by adding to the existing list.
    /// </summary>
    [Ignore]
    public List<ProjectTask> Tasks { get; private set; } = new List<ProjectTask>();

    public DateTime LastModifiedDateTime { get; set; }
}
}
