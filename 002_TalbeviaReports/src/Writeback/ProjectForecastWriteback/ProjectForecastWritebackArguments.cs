/*
 * Carries the raw arguments of one project forecast writeback call. The numeric fields are
 * nullable so an unset value stays null, which the writeback service uses to skip calls that have
 * nothing to write.
 */
namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    public class ProjectForecastWritebackArguments
    {
        public string Project { get; set; }

        public string Revision { get; set; }

        public string Task { get; set; }

        public string AccountGroup { get; set; }

        public string CostCode { get; set; }

        public string InventoryItem { get; set; }

        public decimal? Quantity { get; set; }

        public decimal? Amount { get; set; }

        public decimal? RevisedQuantity { get; set; }

        public decimal? RevisedAmount { get; set; }

        public string Period { get; set; }

        public string LineDescription { get; set; }
    }
}
