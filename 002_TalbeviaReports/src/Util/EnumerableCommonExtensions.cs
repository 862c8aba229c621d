/*
 * Sequence helpers for emptiness and size checks, batching, per-element side effects,
 * order-sensitive hashing and dropping a matching tail, plus builders that pack sequences into
 * object[,] matrices with one row per element. Iterator methods here run nothing until the result
 * is enumerated, and the matrix builders count or buffer their input before filling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Core.Util.EnumerableExtensions;

namespace Talbevia.Reports.Core.Util
{
    public static class EnumerableCommonExtensions
    {
        public static bool IsEmpty<TElement>(this IEnumerable<TElement> sequence)
        {
            return !sequence.Any();
        }

        /// <summary>
        /// Cuts the sequence into consecutive batches of batchSize elements; the last one may be
        /// shorter.
        /// </summary>
        public static IEnumerable<IEnumerable<TElement>> SplitInBatch<TElement>(this IEnumerable<TElement> sequence, int batchSize)
        {
            // A fresh list replaces each yielded batch, so batches handed out earlier are never
            // changed; with batchSize 0 the count never equals it and everything ends up in one
            // batch.
            var batch = new List<TElement>(batchSize);
            foreach (var element in sequence)
            {
                batch.Add(element);
                if (batch.Count == batchSize)
                {
                    yield return batch;
                    batch = new List<TElement>(batchSize);
                }
            }

            // Emits the shorter remainder: 7 elements with batchSize 3 give 3, 3 and 1; an empty
            // source yields no batch.
            if (batch.Count > 0)
            {
                yield return batch;
            }
        }

        public static object[,] AsObjectMatrixColumn<TElement>(this IEnumerable<TElement> sequence)
        {
            // Count() walks the sequence once and the fill walks it again, so the source has to
            // produce the same elements both times.
            int rowCount = sequence.Count();

            var result = new object[rowCount, 1];
            sequence.ForEach((element, index) =>
            {
                result[index, 0] = element;
            });

            return result;
        }

        public static object[,] AsObjectMatrix<TElement>(this IEnumerable<IEnumerable<TElement>> sequence)
        {
            var rows = sequence.ToArray();

            if (rows.Length == 0)
            {
                return new object[0, 0];
            }

            // The first row fixes the width; any later row of another length throws
            // ArgumentException.
            int columnCount = rows[0].Count();

            var result = new object[rows.Length, columnCount];
            rows.ForEach((row, rowIndex) =>
            {
                var rowArray = row.ToArray();

                if (rowArray.Length != columnCount)
                {
                    throw new ArgumentException("All rows should have the same number of elements.");
                }

                Enumerable.Range(0, columnCount).ForEach(columnIndex =>
                {
                    result[rowIndex, columnIndex] = rowArray[columnIndex];
                });
            });

            return result;
        }

        public static object[,] AsObjectMatrixColumn<TElement1, TElement2>(this IEnumerable<(TElement1, TElement2)> sequence)
        {
            int rowCount = sequence.Count();

            var result = new object[rowCount, 2];
            sequence.ForEach((element, index) =>
            {
                result[index, 0] = element.Item1;
                result[index, 1] = element.Item2;
            });

            return result;
        }

        public static IEnumerable<TElement> SideEffect<TElement>(this IEnumerable<TElement> sequence, Action action)
        {
            foreach (var element in sequence)
            {
                // The action fires just before each element is handed out, so it runs once per
                // element actually consumed.
                action();
                yield return element;
            }
        }

        public static IEnumerable<TElement> SideEffectIfEmpty<TElement>(this IEnumerable<TElement> sequence, Action actionIfEmpty)
        {
            var isEmpty = true;

            foreach (var element in sequence)
            {
                isEmpty = false;
                yield return element;
            }

            // Reached on the MoveNext that finds the source exhausted, and only if nothing was
            // produced.
            if (isEmpty)
            {
                actionIfEmpty();
            }
        }

        public static TElement[,] AsSingleElementMatrix<TElement>(this TElement element)
        {
            return new[,] { { element } };
        }

        public static IEnumerable<TElement> AsSingleElementSequence<TElement>(this TElement element)
        {
            return new[] { element };
        }

        public static bool HasAtLeastTwoElements<TElement>(this IEnumerable<TElement> sequence)
        {
            // Two Any() calls, so the source may be enumerated twice.
            return sequence.Any() && sequence.Skip(1).Any();
        }

        public static IEnumerable<IEnumerable<TElement>> Batch<TElement>(this IEnumerable<TElement> sequence, int batchSize)
        {
            if (batchSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(batchSize));
            }

            // Pairs each item with its index and groups by index / batchSize: with 3, indices 0 to
            // 2 form group 0 and 3 to 5 group 1. The size check runs at call time, since this
            // method is not an iterator.
            return sequence.Select((item, index) => (item, index)).GroupBy(pair => pair.index / batchSize).Select(group => group.Select(pair => pair.item));
        }

        public static int ReduceToHash<TElement>(this IEnumerable<TElement> sequence)
        {
            // HashCode combines in order, so [1,2] and [2,1] generally differ, and its per-process
            // random seed changes values between runs.
            HashCode hashCode = new HashCode();

            foreach (var element in sequence)
            {
                hashCode.Add(element);
            }

            return hashCode.ToHashCode();
        }

        public static IEnumerable<TElement> SkipTailWhere<TElement>(this IEnumerable<TElement> sequence, System.Func<TElement, bool> predicate)
        {
            // Holds the index where the current trailing run of matches starts; a non-match clears
            // it and the next match sets it again.
            int? nullableNonMatchingTailLength = null;
            var index = -1;

            foreach (var element in sequence)
            {
                index++;
                var isMatch = predicate(element);

                if (isMatch && !nullableNonMatchingTailLength.HasValue)
                {
                    nullableNonMatchingTailLength = index;
                }
                else if (!isMatch)
                {
                    nullableNonMatchingTailLength = null;
                }
            }

            // Taking that many elements drops the trailing matches: with x == 0, [1,0,0] gives
            // [1], [0,1] stays whole and [0,0] gives an empty sequence.
            return nullableNonMatchingTailLength.HasValue ? sequence.Take(nullableNonMatchingTailLength.Value) : sequence;
        }
    }
}
