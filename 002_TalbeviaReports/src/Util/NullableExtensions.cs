/*
 * Gives the supplied result when the value is non-null and null otherwise, for nullable structs
 * and for reference types; the caller evaluates result either way.
 */
namespace Talbevia.Reports.Util
{
    public static class NullableExtensions
    {
        public static TResult? NullOr<TValue, TResult>(this TValue? value, TResult result)
            where TValue : struct
            where TResult : class
        {
            return value == null ? null : result;
        }

        public static TResult? NullOr<TValue, TResult>(this TValue value, TResult result)
            where TValue: class
            where TResult: class
        {
            return value == null ? null : result;
        }
    }
}
