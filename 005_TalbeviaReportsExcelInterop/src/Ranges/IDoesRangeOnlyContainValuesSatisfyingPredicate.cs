/*
 * Boolean test of whether all values in a Range satisfy the predicate of the implementation.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IDoesRangeOnlyContainValuesSatisfyingPredicate
{
    bool DoesOnlyContainValuesSatisfyingPredicate(Range range);
}
