/*
 * Decides whether a worksheet range holds nothing but blank cells. It builds a predicate checker
 * through the injected factory, passing it the blank test below, and DoesSatisfy simply delegates
 * to that checker.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges
{
    public class DoesRangeOnlyContainBlankValues : IDoesRangeOnlyContainBlankValues
    {
        private readonly IDoesRangeOnlyContainValuesSatisfyingPredicate _doesRangeOnlyContainValuesSatisfyingPredicate;

        public DoesRangeOnlyContainBlankValues
        (
            Func<Func<object,bool>,IDoesRangeOnlyContainValuesSatisfyingPredicate> doesRangeOnlyContainValuesSatisfyingPredicateFactory
        )
        {
            _doesRangeOnlyContainValuesSatisfyingPredicate = doesRangeOnlyContainValuesSatisfyingPredicateFactory(IsBlank);
        }

        public bool DoesSatisfy(Range range)
        {
            return _doesRangeOnlyContainValuesSatisfyingPredicate
                .DoesOnlyContainValuesSatisfyingPredicate(range);
        }

        /// <summary>
        /// Only null and strings that are empty or whitespace count as blank. For example, "  " is
        /// blank, while 0 or false is not.
        /// </summary>
        private bool IsBlank(object value) => value switch
        {
            string s when string.IsNullOrWhiteSpace(s) => true,
            null => true,
            _ => false
        };
    }
}
