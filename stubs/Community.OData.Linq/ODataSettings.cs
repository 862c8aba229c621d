// Stand-in for Community.OData.Linq (not served): what 002's InquiryCache calls, an OData $filter applied to an IQueryable.
using Community.OData.Linq.OData.Query;

namespace Community.OData.Linq
{
    /// <summary>
    /// How OData query options are applied to a sequence.
    /// </summary>
    public class ODataSettings
    {
        public ODataQuerySettings QuerySettings { get; } = new ODataQuerySettings();

        public ODataValidationSettings ValidationSettings { get; } = new ODataValidationSettings();
    }
}
