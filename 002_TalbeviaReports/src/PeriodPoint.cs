using System;
using Talbevia.Reports.Data;

namespace Talbevia.Reports
{
    /// <summary>
    /// One end of a balance interval: its financial period, and the date within it when the
    /// interval was given by dates (null when it was given by periods).
    /// </summary>
    public class PeriodPoint
    {
        public FinPeriod Period { get; set; }
        public DateTime? Date { get; set; }
    }
}
