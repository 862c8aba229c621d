/*
 * Row type for financial periods whose text FinPeriodID key also fills two derived properties that
 * are not stored.
 */
namespace Talbevia.Reports.Data
{
#region

using System;
using SQLite;

#endregion

[AcumaticaEntity( Endpoint = "TalbeviaReportsPro-FinPeriods",
                  EndpointPre2018R2 = "TalbeviaReportsPro-FinPeriodsLegacy",
                  Module = "GL" )]
[Cache]
public class FinPeriod : IEntityWithLastModifiedDateTime
{
    private string _finPeriodID;

    [PrimaryKey]
    public string FinPeriodID
    {
        get => _finPeriodID;
        // Setting FinPeriodID recomputes FinYear and HistoryKey. For "034567", FinYear is "4567"
        // and HistoryKey is "456703". The value must be non-null and at least two characters long,
        // or Substring throws.
        set
        {
            _finPeriodID  = value;
            FinYear       = value.Substring( 2 );
            HistoryKey    = value.Substring( 2 ) + value.Substring( startIndex: 0, length: 2 );
        }
    }

    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }

    public DateTime LastModifiedDateTime { get; set; }

    [Ignore]
    public string HistoryKey { get; private set; }

    [Ignore]
    public string FinYear { get; private set; }
}
}
