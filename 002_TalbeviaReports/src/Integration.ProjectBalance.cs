/*
 * Carries the filter values for a project balance query as plain string properties, each null
 * until a caller sets it.
 */
namespace Talbevia.Reports
{
    public class ProjectBalanceArguments {
        public string Project { get; set; }
        public string Revision { get; set; }
        public string Task { get; set; }
        public string AccountGroup { get; set; }
        public string CostCode { get; set; }
        public string InventoryItem { get; set; }
        public string Branch { get; set; }
        /// <summary>
        /// Nothing here checks the period format or that FromPeriod comes before ToPeriod.
        /// </summary>
        public string FromPeriod { get; set; }
        public string ToPeriod { get; set; }
    }
}
