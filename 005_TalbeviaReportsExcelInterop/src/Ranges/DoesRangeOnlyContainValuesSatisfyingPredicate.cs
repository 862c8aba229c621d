/*
 * Checks that every cell value in a range passes a predicate given at construction.
 * `IIterateRangeValues` walks the values and calls back once per value. The callback can stop the
 * walk early.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    public class DoesRangeOnlyContainValuesSatisfyingPredicate : IDoesRangeOnlyContainValuesSatisfyingPredicate
    {
        private readonly IIterateRangeValues _iterateRangeValues;
        private readonly System.Func<object, bool> _cellValuePredicate;

        public DoesRangeOnlyContainValuesSatisfyingPredicate(IIterateRangeValues iterateRangeValues, System.Func<object, bool> cellValuePredicate)
        {
            _iterateRangeValues = iterateRangeValues;
            _cellValuePredicate = cellValuePredicate;
        }

        public bool DoesOnlyContainValuesSatisfyingPredicate(Range range)
        {
            // Stays true when the iterator never calls back, so a range with no values satisfies
            // any predicate.
            bool result = true;

            _iterateRangeValues.Iterate(range, value =>
                                               {
                                                   if (!_cellValuePredicate(value))
                                                   {
                                                       result = false;
                                                       // The first failing value decides the answer, so
                                                       // Break stops the walk instead of checking the
                                                       // remaining cells.
                                                       return IterationNextStep.Break;
                                                   }

                                                   return IterationNextStep.Continue;
                                               });

            return result;
        }
    }
}
