// Stand-in for Community.OData.Linq (not served): what 002's InquiryCache calls, an OData $filter applied to an IQueryable.
namespace Community.OData.Linq.OData.Query
{
    public class ODataQuerySettings
    {
        public HandleNullPropagationOption HandleNullPropagation { get; set; } = HandleNullPropagationOption.Default;
    }
}
