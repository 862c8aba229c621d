using System;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    /// <summary>
    /// Splits the text at each occurrence of the delimiter into one row, e.g. "A,B,,C" at ","
    /// gives A, B, an empty cell and C. Without a delimiter the text stays whole.
    /// </summary>
    public class TextSplitFunctionComputer : ITextSplitFunctionComputer
    {
        public object[,] Compute(string text, string delimiter)
        {
            var segments = string.IsNullOrEmpty(delimiter)
                ? new[] { text ?? string.Empty }
                : (text ?? string.Empty).Split(new[] { delimiter }, StringSplitOptions.None);

            var result = new object[1, segments.Length];
            for (var column = 0; column < segments.Length; column++)
            {
                result[0, column] = segments[column];
            }

            return result;
        }
    }
}
