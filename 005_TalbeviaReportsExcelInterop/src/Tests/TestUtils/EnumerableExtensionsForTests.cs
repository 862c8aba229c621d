/*
 * Enumerable helpers for tests: lookup by object identity and a shuffle whose order repeats from
 * run to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Core;

namespace Talbevia.Reports.ExcelInterop.Tests.TestUtils
{
    public static class EnumerableExtensionsForTests
    {
        public static TElement FindByReference<TElement>(this IEnumerable<TElement> haystack,
            TElement needle) where TElement : class
        {
            // ReferenceEquals ignores any Equals override. The result is null when no element is
            // the same instance as needle.
            return haystack.FirstOrDefault(element => ReferenceEquals(element, needle));
        }

        public static IEnumerable<TElement> ReproducibleShuffle<TElement>(this IEnumerable<TElement> source)
        {
            // The fixed seed gives the same order for the same input on each run. The generator is
            // created once per call, though, so enumerating the returned sequence a second time
            // draws new keys and can yield a different order.
            var generator = new Random(42);
            return source.OrderBy(item => generator.Next());
        }
    }
}
