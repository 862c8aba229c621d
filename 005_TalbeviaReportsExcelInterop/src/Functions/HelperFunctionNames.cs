/*
 * Four helper function names, each also placed in All, which FormulaHelper merges into the set of
 * names it looks for in formulas.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public class HelperFunctionNames
    {
        public const string TextSplit = "VXTEXTSPLIT";
        public const string Collate = "COLLATE";
        public const string UniqueByPattern = "UNIQUEBYPATTERN";
        public const string TodayNonVolatile = "TODAYNV";

        public static readonly IReadOnlyList<string> All = new[]
        {
            TextSplit,
            Collate,
            UniqueByPattern,
            TodayNonVolatile
        };
    }
}
