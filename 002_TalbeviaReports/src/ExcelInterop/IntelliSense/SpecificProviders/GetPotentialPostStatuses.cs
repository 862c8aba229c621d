/*
 * Yields the three fixed post-status suggestions. Each one's text is the integer value of a
 * PostStatus member, shown with a localized description.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    using System.Collections.Generic;
    using Talbevia.Reports.Properties;

    public class GetPotentialPostStatuses : IGetPotentialPostStatuses
    {
        public IEnumerable<IPotentialArgumentValue> GetAllPossibleValues()
        {
            // The inserted text is the enum's number, not its name; the description only explains
            // it.
            yield return new PotentialArgumentValue($"{(int)PostStatus.Posted}", Resources.PostStatusPostedOnly);
            yield return new PotentialArgumentValue($"{(int)PostStatus.Unposted}", Resources.PostStatusUnpostedOnly);
            yield return new PotentialArgumentValue($"{(int)PostStatus.PostedAndUnposted}", Resources.PostStatusPostedAndUnposted);
        }
    }
}
