/*
 * Answers whether a range holds only zeros and blanks with at least one zero. Its iterator calls
 * back once per cell value. Two flags are updated along the way, and the walk stops at the first
 * value that is neither zero nor blank.
 */
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    public class DoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank : IDoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank
    {
        private readonly IIterateRangeValues _iterateRangeValues;

        public DoesRangeOnlyContainZeroOrBlankValuesButNotCompletelyBlank(IIterateRangeValues iterateRangeValues)
        {
            _iterateRangeValues = iterateRangeValues;
        }

        public bool DoesSatisfy(Range range)
        {
            // The first flag is cleared by any disqualifying value. The second flag is set only by
            // a zero, so blanks alone never make the result true.
            bool areAllZeroOrBlank = true;
            bool atLeastOneNonBlank = false;

            _iterateRangeValues.Iterate(range, value =>
                                               {
                                                   // Zero is checked before blank; the two sets do not
                                                   // overlap, because a blank string never parses as a
                                                   // number.
                                                   if (IsZero(value))
                                                   {
                                                       atLeastOneNonBlank = true;
                                                       return IterationNextStep.Continue;
                                                   }

                                                   if (IsBlank(value))
                                                   {
                                                       return IterationNextStep.Continue;
                                                   }

                                                   areAllZeroOrBlank = false;
                                                   return IterationNextStep.Break;
                                               });

            // With no values at all, the second flag stays false and the result is false. For {"",
            // 0} both flags hold and the result is true.
            return areAllZeroOrBlank && atLeastOneNonBlank;
        }

        private static bool IsZero(object value)
        {
            // Only boxed double and int count as numeric zero. For example, a boxed long or
            // decimal zero falls through to false.
            if (value is double d && d == 0d)
            {
                return true;
            }

            if (value is int i && i == 0)
            {
                return true;
            }

            if (value is string s)
            {
                // Uses the current culture's number format. A string such as "0.0" or " 0 " counts
                // as zero, while "0x0" does not.
                return double.TryParse(s, out double d1) && d1 == 0 || int.TryParse(s, out int i1) && i1 == 0;
            }

            return false;
        }

        private static bool IsBlank(object value)
        {
            // Covers null and whitespace-only strings. The Excel-DNA empty markers are not blank
            // here and would stop the walk.
            return value == null || value is string s && string.IsNullOrWhiteSpace(s);
        }
    }
}
