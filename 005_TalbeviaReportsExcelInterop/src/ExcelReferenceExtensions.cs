/*
 * Helpers that prepare Excel-DNA values for the rest of the library: bare `ExcelReference` objects
 * are wrapped behind `IExcelReference`, and Excel's several forms of "no value" are recognised in
 * a single test.
 */
using System.Collections.Generic;
using System.Linq;
using ExcelDna.Integration;

namespace Talbevia.Reports.ExcelInterop
{
    public static class ExcelReferenceExtensions
    {
        /// <summary>
        /// Builds a new array and does not change the input list; elements that are not
        /// `ExcelReference` are copied through as they are.
        /// </summary>
        public static IReadOnlyList<object> WrapReferencesIfNeeded(this IReadOnlyList<object> rawData)
        {
            return rawData.Select(WrapExcelReferenceIfNeeded)
                          .ToArray();
        }

        public static object WrapExcelReferenceIfNeeded(this object value)
        {
            if (value is ExcelReference reference)
            {
                return new ExcelReferenceWrapper(reference);
            }

            return value;
        }

        /// <summary>
        /// A string of spaces or tabs is not empty here, because only the exact string "" matches.
        /// </summary>
        public static bool IsEmpty(this object value)
        {
            switch (value)
            {
                case null:
                case "":
                case ExcelMissing _:
                case ExcelEmpty _:
                    return true;
            }

            return false;
        }
    }
}
