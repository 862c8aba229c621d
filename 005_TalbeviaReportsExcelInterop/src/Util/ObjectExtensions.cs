using System.Linq;
using ExcelDna.Integration;

namespace Talbevia.Reports.ExcelInterop.Util
{
    // ReSharper disable once InconsistentNaming - Vanilla object style
    public static class ObjectExtensions
    {
        /// <summary>
        /// Errors are detected by testing whether all bits of this value are set.
        /// </summary>
        private const int _errorBase = -2146828288; // 0x800A0000 as signed integer

        public static bool IsMissing(this object value)
        {
            switch (value)
            {
                // ExcelMissing is missing, but ExcelEmpty can be considered missing as well
                case null:
                case ExcelMissing _:
                case ExcelEmpty _:
                    // Optional VBA arguments arrive as ExcelEmpty, and end-users may pass in ""
                    // Which in either case means we need to treat these as Missing
                case string s when string.IsNullOrWhiteSpace(s):
                // If any part of the range is missing then the whole thing is considered missing
                case object[] denseRangeValue when denseRangeValue.Length == 0 || denseRangeValue.All(IsMissing):
                    return true;

                // Sometimes ranges are automatically cast to 2d array instead, so we need to check these values too
                case object[,] denseRangeValue:
                    // Same rule as the one-dimensional case, applied over every cell.
                    return denseRangeValue.Length == 0 || denseRangeValue.Cast<object>().All(IsMissing);

                default:
                    return false;
            }
        }

        public static bool IsError(this object value)
        {
            //value can be excel error (e.ex. #N/A, #DIV/0!, etc.)
            return value is int error && (error & _errorBase) == _errorBase;
        }

        /// <summary>
        /// True only for boxed primitive numeric types; numeric strings return false.
        /// </summary>
        public static bool IsNumber(this object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int ||
                value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
        }
    }
}
