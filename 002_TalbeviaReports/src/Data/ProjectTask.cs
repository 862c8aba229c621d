/*
 * Holds ProjectTaskCode, which wraps a task code, and ProjectTask, the row type for project tasks
 * tagged with module PM.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

public class ProjectTaskCode
{
    public string TaskCD { get; set; }

    /// <summary>
    /// TaskCD must be set before hashing, because a null code throws, and the hash is
    /// case-sensitive.
    /// </summary>
    public override int GetHashCode()
    {
        return TaskCD.GetHashCode();
    }
}

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-ProjectTasks", Module = "PM" )]
[Cache]
public class ProjectTask : IEntityWithLastModifiedDateTime
{
    [PrimaryKey]
    public int TaskID { get; set; }

    /// <summary>
    /// ProjectID and TaskCD form a composite unique index with NOCASE on TaskCD. A task code may
    /// therefore repeat across projects but not within one project, whatever its letter case.
    /// </summary>
    [Indexed( Name = "ProjectTask_UK", Unique = true, Order = 1 )]
    public int ProjectID { get; set; }

    [Collation( "NOCASE" )]
    [Indexed( Name = "ProjectTask_UK", Unique = true, Order = 2 )]
    // ReSharper disable once InconsistentNaming
    public string TaskCD { get; set; }

    public string Status { get; set; }
    public string Description { get; set; }
    public DateTime? PlannedStartDate { get; set; }
    public DateTime? PlannedEndDate { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public string CompletedPercentMethod { get; set; }
    public decimal? CompletedPercent { get; set; }
    public string BranchCD { get; set; }

    public DateTime LastModifiedDateTime { get; set; }
}
}
