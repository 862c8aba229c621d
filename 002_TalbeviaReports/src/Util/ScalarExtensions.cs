/*
 * Checks whether a value occurs among the given values, passed as params or a sequence, with the
 * default equality comparer; no values gives false.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.Util
{
    public static class ScalarExtensions
    {
        public static bool IsEqualToOneOf<TValue>(this TValue value, params TValue[] values)
        {
            return IsEqualToOneOf(value, values.AsEnumerable());
        }

        public static bool IsEqualToOneOf<TValue>(this TValue value, IEnumerable<TValue> values)
        {
            return values.Contains(value);
        }
    }
}
