// Stand-in for Community.OData.Linq (not served): what 002's InquiryCache calls, an OData $filter applied to an IQueryable.
namespace Community.OData.Linq.OData.Query
{
    public class ODataValidationSettings
    {
        /// <summary>
        /// The most nodes a parsed filter may have; a larger filter is refused.
        /// </summary>
        public int MaxNodeCount { get; set; } = 100;
    }
}
