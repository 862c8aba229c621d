using Talbevia.Reports.ExcelInterop.Util;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// An argument is missing when Excel left it out or it is empty: no value, an empty cell,
    /// blank text, or a range whose cells are all empty.
    /// </summary>
    public class IsArgumentMissingService : IIsArgumentMissing
    {
        public bool IsMissing<TValue>(IFunctionArgument<TValue> value)
        {
            return IsMissing(value.Value);
        }

        public bool IsMissing(object value)
        {
            return value.IsMissing();
        }
    }
}
