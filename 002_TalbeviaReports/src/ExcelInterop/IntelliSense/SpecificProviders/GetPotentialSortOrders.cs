/*
 * Yields the two sort-order suggestions, each the integer value of a TalbeviaSortOrder member with
 * a localized label.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    using System.Collections.Generic;
    using Talbevia.Reports.Properties;
    using Talbevia.Reports.Util;

    public class GetPotentialSortOrders : IGetPotentialSortOrders
    {
        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
        {
            yield return new PotentialArgumentValue($"{(int)TalbeviaSortOrder.Ascending}", Resources.Ascending);
            yield return new PotentialArgumentValue($"{(int)TalbeviaSortOrder.Descending}", Resources.Descending);
        }
    }
}
