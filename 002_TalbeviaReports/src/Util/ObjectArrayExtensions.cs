/*
 * Turns each entry of an object array into a matrix: matrices pass through, other values become
 * 1×1 matrices, and a null entry throws InvalidOperationException when enumeration reaches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Reports.Util
{
    public static class ObjectArrayExtensions
    {
        public static IEnumerable<object[,]> ToSequenceOfMatrices(this object[] objects)
        {
            return objects.Select(value =>
            {
                switch (value)
                {
                    case object[,] matrix:
                    {
                        return matrix;
                    }

                    case null:
                        throw new InvalidOperationException();

                    default:
                        return new object[,] { { value } };
                }
            });
        }
    }
}
