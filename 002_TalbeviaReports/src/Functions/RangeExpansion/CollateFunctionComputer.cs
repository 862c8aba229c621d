using System.Linq;
using ExcelDna.Integration;
using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    /// <summary>
    /// Puts the given arrays (ranges or single cells) under one another, in argument order, into
    /// one array as wide as the widest of them; shorter rows and empty cells are filled with empty
    /// text. Arguments left out are skipped.
    /// </summary>
    public class CollateFunctionComputer : ICollateFunctionComputer
    {
        private readonly INormalizeDnaParams _normalizeDnaParams;

        public CollateFunctionComputer(INormalizeDnaParams normalizeDnaParams)
        {
            _normalizeDnaParams = normalizeDnaParams;
        }

        public object[,] Compute(object[,] first, object[,] second, object[,] third, object[] rest)
        {
            var arrays = _normalizeDnaParams.Normalize(first, second, third, rest).ToList();
            if (!arrays.Any())
                return new object[,] { { ExcelError.ExcelErrorNA } };

            var result = new object[arrays.Sum(array => array.GetLength(0)), arrays.Max(array => array.GetLength(1))];
            var resultRow = 0;
            foreach (var array in arrays)
            {
                for (var row = 0; row < array.GetLength(0); row++, resultRow++)
                {
                    for (var column = 0; column < result.GetLength(1); column++)
                    {
                        var value = column < array.GetLength(1) ? array[row, column] : null;
                        result[resultRow, column] = value == null || value is ExcelEmpty || value is ExcelMissing ? string.Empty : value;
                    }
                }
            }

            return result;
        }
    }
}
