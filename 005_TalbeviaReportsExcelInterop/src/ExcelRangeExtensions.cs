using System;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Every grid returned here is 1-based in both dimensions, matching the arrays Excel hands back
    /// for multi-cell ranges, so callers can index from [1, 1] either way.
    /// </summary>
    public static class ExcelRangeExtensions
    {
        public static string GetFullyQualifiedR1C1Address(this Microsoft.Office.Interop.Excel.Range range)
        {
            // So that's just .Address(true, true, XlReferenceStyle.xlR1C1, true).
            return range.Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlR1C1, true];
        }

        /// <summary>
        /// Gets the Formula2 as a 2D array. If the range is a single cell, it will still return a 2D array.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public static object[,] GetFormula2AsMatrix(this Microsoft.Office.Interop.Excel.Range range)
        {
            return EnsureRangeMatrix(range.Formula2);
        }

        /// <summary>
        /// Gets the Value2 as a 2D array. If the range is a single cell, it will still return a 2D array.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public static object[,] GetValue2AsMatrix(this Microsoft.Office.Interop.Excel.Range range)
        {
            return EnsureRangeMatrix(range.Value2);
        }

        private static object[,] EnsureRangeMatrix(object rangeFormulaOrValue)
        {
            // Multi-cell ranges already come back as a 2D array and are returned unchanged,
            // without copying.
            if (rangeFormulaOrValue is object[,] matrix)
            {
                return matrix;
            }

            // A plain new object[1,1] would be 0-based; the explicit lower bounds of 1 keep
            // single-cell results indexable the same way as multi-cell ones.
            var singleCellMatrix = (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
            singleCellMatrix[1, 1] = rangeFormulaOrValue;
            return singleCellMatrix;
        }
    }
}
