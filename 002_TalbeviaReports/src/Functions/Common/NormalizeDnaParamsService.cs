using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Util;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// Excel-DNA hands a function with many array arguments its first arrays as fixed parameters
    /// and the others as a params array, where a single cell comes as a plain value. This turns them
    /// back into one sequence of arrays, in argument order, leaving out the arguments not given.
    /// </summary>
    public class NormalizeDnaParamsService : INormalizeDnaParams
    {
        private readonly IIsArgumentMissing _isArgumentMissing;

        public NormalizeDnaParamsService(IIsArgumentMissing isArgumentMissing)
        {
            _isArgumentMissing = isArgumentMissing;
        }

        public IEnumerable<object[,]> Normalize(object[,] first, object[,] second, object[,] third, object[,] fourth, object[] rest)
        {
            return Normalize(new[] { first, second, third, fourth }, rest);
        }

        public IEnumerable<object[,]> Normalize(object[,] first, object[,] second, object[,] third, object[] rest)
        {
            return Normalize(new[] { first, second, third }, rest);
        }

        private IEnumerable<object[,]> Normalize(IEnumerable<object[,]> fixedArrays, object[] rest)
        {
            var otherArrays = (rest ?? new object[0]).Where(value => value != null).ToArray().ToSequenceOfMatrices();
            return fixedArrays.Concat(otherArrays).Where(array => !_isArgumentMissing.IsMissing(array)).ToList();
        }
    }
}
