/*
 * Maps onto the same GLHistory table as its base class and adds ReferenceFinPeriodID, which Ignore
 * keeps out of that table.
 */
namespace Talbevia.Reports.Data
{
#region

using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-GLHistoryLastActivity",
                  EndpointPre2018R2 = "TalbeviaReportsPro-GLHistoryLastActivityLegacy",
                  Module = "GL" )]
[Table( "GLHistory" )]
internal class GLHistoryLastActivity : GLHistory
{
    [Ignore]
    public string ReferenceFinPeriodID { get; set; }
}
}
