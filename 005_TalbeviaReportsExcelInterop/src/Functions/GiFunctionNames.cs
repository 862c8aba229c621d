/*
 * GI function names, which FormulaHelper merges into its detection list through All.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.Functions
{
    public static class GiFunctionNames
    {
        public const string Gi = "GI";
        public const string GiFilter = "GIFILTER";
        public const string GiLookup = "GILOOKUP";
        public const string GiLookupFilter = "GILOOKUPF";

        /// <summary>
        /// GI is a prefix of the other three names, and GILOOKUP is a prefix of GILOOKUPF.
        /// </summary>
        public static readonly IReadOnlyList<string> All = new[]
        {
            Gi,
            GiFilter,
            GiLookup,
            GiLookupFilter
        };
    }
}
