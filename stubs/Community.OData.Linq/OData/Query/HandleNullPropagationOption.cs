// Stand-in for Community.OData.Linq (not served): what 002's InquiryCache calls, an OData $filter applied to an IQueryable.
namespace Community.OData.Linq.OData.Query
{
    /// <summary>
    /// Whether a filter guards against null values: with True a null operand makes a function's
    /// result null (and so the row not match) instead of throwing. Default picks True for in-memory
    /// sequences and False for other query providers.
    /// </summary>
    public enum HandleNullPropagationOption
    {
        Default,
        True,
        False,
    }
}
