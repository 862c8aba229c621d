/*
 * Carries a GL history record together with the filters it was drilled under: the period range,
 * optional dates, post status and a Subtract flag. The ToDrilldownRow extension builds one
 * straight from the history record, and Clone copies it.
 */
using System;
using Talbevia.Reports.Data;

namespace Talbevia.Reports.Drilldown
{
    internal static class GLHistoryDrilldownExtensions
    {
        public static GLHistoryDrilldownRow ToDrilldownRow(this GLHistory history, DateTime? fromDate, DateTime? toDate, FinPeriod fromPeriod, FinPeriod toPeriod, PostStatus postStatus, bool subtract)
        {
            return new GLHistoryDrilldownRow {
                History = history,
                Subtract = subtract,
                FromPeriod = fromPeriod,
                ToPeriod = toPeriod,
                FromDate = fromDate,
                ToDate = toDate,
                PostStatus = postStatus
            };
        }
    }

    internal class GLHistoryDrilldownRow : IDrillableEntity, System.ICloneable
    {
        public GLHistory History { get; set; }

        public bool Subtract { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public FinPeriod FromPeriod { get; set; }

        public FinPeriod ToPeriod { get; set; }

        public PostStatus PostStatus { get; set; }

        /// <summary>
        /// Only History is deep-copied through its own Clone; FromPeriod and ToPeriod are assigned
        /// as they stand rather than cloned.
        /// </summary>
        public object Clone()
        {
            return new GLHistoryDrilldownRow
            {
                History = (GLHistory)History.Clone(),
                Subtract = Subtract,
                FromDate = FromDate,
                ToDate = ToDate,
                FromPeriod = FromPeriod,
                ToPeriod = ToPeriod,
                PostStatus = PostStatus
            };
        }
    }
}
