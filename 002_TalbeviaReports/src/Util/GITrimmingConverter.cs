using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Talbevia.Reports.Util
{
    /// <summary>
    /// Reads the text columns of generic inquiries without the trailing blanks of the server's
    /// fixed-width codes, so they match the codes typed in worksheets; writes them as they are.
    /// </summary>
    public class GITrimmingConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(string);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            return Convert.ToString(reader.Value, CultureInfo.InvariantCulture)?.TrimEnd();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((string)value);
        }
    }
}
