/*
 * Pairs a project budget record with a Subtract flag as a drillable entity; the ToDrilldownRow
 * extension builds one straight from the budget.
 */
using Talbevia.Reports.Data;

namespace Talbevia.Reports.Drilldown
{
    internal static class PMBudgetDrilldownExtensions
    {
        public static PMBudgetDrilldownRow ToDrilldownRow(this PMBudget budget, bool subtract)
        {
            return new PMBudgetDrilldownRow
            {
                Budget = budget,
                Subtract = subtract
            };
        }
    }

    internal class PMBudgetDrilldownRow : IDrillableEntity
    {
        public PMBudget Budget { get; set; }

        public bool Subtract { get; set; }
    }
}
