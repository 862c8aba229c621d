/*
 * Sorts strings with the default culture-sensitive comparer as a deferred query, and joins strings
 * with a separator.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.Core.Util
{
    public static class StringEnumerableExtensions
    {
        public static IEnumerable<string> SortedAscending(this IEnumerable<string> strings)
        {
            return strings.OrderBy(x => x);
        }

        public static string JoinBy(this IEnumerable<string> strings, string separator)
        {
            return string.Join(separator, strings);
        }
    }
}
