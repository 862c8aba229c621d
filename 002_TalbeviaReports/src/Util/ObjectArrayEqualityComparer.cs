/*
 * Compares object sequences element by element, in order, and hashes them from their elements, so
 * equal sequences can serve as dictionary or set keys through one lazily created shared instance.
 */
using System;
using System.Collections.Generic;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Util
{
    public class ObjectArrayEqualityComparer: IEqualityComparer<IEnumerable<object>>
    {
        private static readonly Lazy<IEqualityComparer<IEnumerable<object>>> _instance = new(() => new ObjectArrayEqualityComparer());
        public static IEqualityComparer<IEnumerable<object>> Instance => _instance.Value;

        public bool Equals(IEnumerable<object> first, IEnumerable<object> second)
        {
            using var firstEnumerator = first.GetEnumerator();
            using var secondEnumerator = second.GetEnumerator();

            while (firstEnumerator.MoveNext())
            {
                if (secondEnumerator.MoveNext())
                {
                    // == on object compares references and is used here only to treat two nulls as
                    // equal.
                    if (firstEnumerator.Current == null && secondEnumerator.Current == null)
                    {
                        continue;
                    }

                    // The element's own Equals decides, so a boxed 1 equals another boxed 1; a
                    // null left element facing a non-null right one is unequal.
                    if (firstEnumerator.Current?.Equals(secondEnumerator.Current) ?? false)
                    {
                        continue;
                    }
                }

                return false;
            }

            // Equal only if second ends too: [1] against [1,2] fails here, [1,2] against [1] fails
            // inside the loop.
            return !secondEnumerator.MoveNext();
        }

        public int GetHashCode(IEnumerable<object> sequence)
        {
            return sequence.ReduceToHash();
        }
    }
}
