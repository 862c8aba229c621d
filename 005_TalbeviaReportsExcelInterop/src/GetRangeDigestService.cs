/*
 * Computes an int fingerprint of a range from its address and the non-null values of its part
 * inside the worksheet's used range, so callers can tell when position or content changed. It
 * returns null for a null range or when there is no overlap. System.HashCode is seeded per
 * process, so digests compare only within one run.
 */
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.Util.EnumerableExtensions;
using Talbevia.Reports.ExcelInterop.Concurrency;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetRangeDigestService : IGetRangeDigest
    {
        private readonly IMainThreadAssert _mainThreadAssert;
        private readonly IGetRangeAddress _getRangeAddress;
        private readonly IGetIntersectionWithWorksheetUsedRange _getIntersectionWithWorksheetUsedRange;

        public GetRangeDigestService(IMainThreadAssert mainThreadAssert, 
            IGetRangeAddress getRangeAddress, IGetIntersectionWithWorksheetUsedRange getIntersectionWithWorksheetUsedRange)
        {
            _mainThreadAssert = mainThreadAssert;
            _getRangeAddress = getRangeAddress;
            _getIntersectionWithWorksheetUsedRange = getIntersectionWithWorksheetUsedRange;
        }

        /// <inheritdoc />
        public int? GetRangeDigest(Range range)
        {
            _mainThreadAssert.EnsureThreadIsMain();

            if (range is null) return null;

            var worksheetIntersection = _getIntersectionWithWorksheetUsedRange.Get(range);
            if (worksheetIntersection is null) return null;

            var combiner = new System.HashCode();
            combiner.Add(_getRangeAddress.GetAddress(range));
            // Value2 of a multi-cell area is a 2D array, and its elements are added in row-major
            // order. A single cell gives a scalar, which is wrapped in a one-element array so both
            // cases take the same path.
            foreach (Range singleRange in worksheetIntersection.Areas)
            {
                ((singleRange.Value2 as object[,])?.Cast<object>() ?? new object[] { singleRange.Value2 })
                    .Where(value => value is not null)
                    .ForEach(value =>
                    {
                        combiner.Add(value);
                    });
            }
            return combiner.ToHashCode();
        }
    }
}
