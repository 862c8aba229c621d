/*
 * Sort direction as 1 or -1; a comparison result of 5 multiplied by -1 becomes -5, which reverses
 * the order.
 */
namespace Talbevia.Reports.Util
{
    public enum TalbeviaSortOrder
    {
        Ascending = 1,
        Descending = -1
    }
}
