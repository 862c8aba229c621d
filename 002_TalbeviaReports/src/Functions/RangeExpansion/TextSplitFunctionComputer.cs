using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Talbevia.Reports.Functions.RangeExpansion
{
    /// <summary>
    /// Splits the text at each occurrence of the delimiter into one row, e.g. "A,B,,C" at ","
    /// gives A, B, an empty cell and C. Without a delimiter the text stays whole. Text beginning
    /// with '[' is a JSON array, whatever the delimiter: its elements make the row, e.g.
    /// ["A",1,null] gives A, the number 1 and an empty cell.
    /// </summary>
    public class TextSplitFunctionComputer : ITextSplitFunctionComputer
    {
        public object[,] Compute(string text, string delimiter)
        {
            var segments = (text ?? string.Empty).StartsWith("[")
                ? JsonConvert.DeserializeObject<JArray>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }).Select(ToCellValue).ToArray()
                : string.IsNullOrEmpty(delimiter)
                    ? new object[] { text ?? string.Empty }
                    : (text ?? string.Empty).Split(new[] { delimiter }, StringSplitOptions.None);

            var result = new object[1, segments.Length];
            for (var column = 0; column < segments.Length; column++)
            {
                result[0, column] = segments[column];
            }

            return result;
        }

        private static object ToCellValue(JToken element)
        {
            switch (element.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float:
                    return element.Value<double>();
                case JTokenType.Boolean:
                    return element.Value<bool>();
                case JTokenType.Null:
                    return string.Empty;
                case JTokenType.String:
                    return element.Value<string>();
                default:
                    // A nested array or object stays one cell, as its JSON text.
                    return element.ToString(Formatting.None);
            }
        }
    }
}
