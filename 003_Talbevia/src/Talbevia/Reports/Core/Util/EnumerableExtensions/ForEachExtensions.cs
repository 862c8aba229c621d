using System;
using System.Collections.Generic;

namespace Talbevia.Reports.Core.Util.EnumerableExtensions
{
    public static class ForEachExtensions
    {
        public static void ForEach<TElement>(this IEnumerable<TElement> sequence, Action<TElement> action)
        {
            foreach (var element in sequence)
            {
                action(element);
            }
        }

        /// <summary>
        /// The index is zero-based and counts every element, whatever the action does with it.
        /// </summary>
        public static void ForEach<TElement>(this IEnumerable<TElement> sequence, Action<TElement, int> action)
        {
            var index = 0;

            foreach (var element in sequence)
            {
                action(element, index++);
            }
        }

        /// <summary>
        /// Runs the action on every element even when some calls throw; the failures are then
        /// thrown together as one AggregateException.
        /// </summary>
        public static void ForEachDelayException<TElement>(this IEnumerable<TElement> sequence, Action<TElement> action)
        {
            var exceptions = new List<Exception>();

            foreach (var element in sequence)
            {
                try
                {
                    action(element);
                }
                catch (Exception exception)
                {
                    exceptions.Add(exception);
                }
            }

            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }
    }
}
