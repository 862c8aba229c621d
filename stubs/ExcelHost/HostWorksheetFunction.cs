// Stand-in for Excel's WorksheetFunction object: Excel's own functions called from code.
using System;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostWorksheetFunction : HostObject
    {
        internal static HostWorksheetFunction New() => Create<HostWorksheetFunction>(new[] { typeof(WorksheetFunction) });

        /// <summary>
        /// Rows become columns: a one-dimensional array (a row) gives a column, a two-dimensional
        /// array or a range's values its transpose; the result is 1-based, as Excel gives it.
        /// </summary>
        public object Transpose(object Arg1)
        {
            var values = Arg1 is HostRange range ? range.Value2 : Arg1;
            if (!(values is Array array) || array.Rank > 2)
            {
                return values;
            }

            var rows = array.Rank == 1 ? 1 : array.GetLength(0);
            var columns = array.Rank == 1 ? array.Length : array.GetLength(1);
            var result = (object[,])Array.CreateInstance(typeof(object), new[] { columns, rows }, new[] { 1, 1 });
            for (var r = 0; r < rows; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    result[c + 1, r + 1] = array.Rank == 1
                        ? array.GetValue(array.GetLowerBound(0) + c)
                        : array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c);
                }
            }

            return result;
        }
    }
}
