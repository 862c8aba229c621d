/*
 * Walks two-dimensional arrays lazily: flattening row by row, copying rows into arrays, reading
 * one column, or calling an action per index pair. Unwrap and EnumerateIndices honour non-zero
 * lower bounds, while ByRow and ColumnAt index from zero.
 */
using System;
using System.Collections.Generic;

namespace Talbevia.Reports.Core.Util
{
    public static class TwoDimensionalArrayExtensions
    {
        public static IEnumerable<TElement> Unwrap<TElement>(this TElement[,] matrix)
        {
            // Bounds are read on the first MoveNext; a 2×3 matrix yields [0,0], [0,1], [0,2], then
            // [1,0] onward.
            int firstDimensionUpperBound = matrix.GetUpperBound(0);
            int secondDimensionUpperBound = matrix.GetUpperBound(1);

            for (int i = matrix.GetLowerBound(0); i <= firstDimensionUpperBound; i++)
            {
                for (int j = matrix.GetLowerBound(1); j <= secondDimensionUpperBound; j++)
                {
                    yield return matrix[i, j];
                }
            }
        }

        public static IEnumerable<TElement[]> ByRow<TElement>(this TElement[,] matrix)
        {
            var rowCount = matrix.GetLength(0);
            var columnCount = matrix.GetLength(1);

            for (var rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                // Each row is a new array, so changing a yielded row leaves the matrix untouched.
                var row = new TElement[columnCount];

                for (var columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    row[columnIndex] = matrix[rowIndex, columnIndex];
                }

                yield return row;
            }
        }

        public static IEnumerable<TElement> ColumnAt<TElement>(this TElement[,] matrix, int columnIndex)
        {
            var rowCount = matrix.GetLength(0);
            var columnCount = matrix.GetLength(1);

            // Inside an iterator this check runs on the first MoveNext, not at the call, and the
            // exception message is just the parameter name.
            if (columnIndex < 0 || columnIndex >= columnCount)
            {
                throw new IndexOutOfRangeException(nameof(columnIndex));
            }

            for (var rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                yield return matrix[rowIndex, columnIndex];
            }
        }

        /// <summary>
        /// Calls the action with every (row, column) index pair, row by row, honouring non-zero
        /// lower bounds; the bounds are read once, before the first call.
        /// </summary>
        public static void EnumerateIndices<TElement>(this TElement[,] matrix, Action<int, int> action)
        {
            int firstDimensionLowerBound = matrix.GetLowerBound(0);
            int firstDimensionUpperBound = matrix.GetUpperBound(0);
            int secondDimensionLowerBound = matrix.GetLowerBound(1);
            int secondDimensionUpperBound = matrix.GetUpperBound(1);

            for (int i = firstDimensionLowerBound; i <= firstDimensionUpperBound; i++)
            {
                for (int j = secondDimensionLowerBound; j <= secondDimensionUpperBound; j++)
                {
                    action(i, j);
                }
            }
        }
    }
}
