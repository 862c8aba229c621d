using System;
using Newtonsoft.Json;

namespace Talbevia.Reports.Util
{
    /// <summary>
    /// Reads generic inquiry strings without the trailing blanks that the server pads codes with,
    /// e.g. "ACC01   " becomes "ACC01". Writing leaves the value as it is.
    /// </summary>
    public class GITrimmingConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null stays null; any other token is read as its text.
            return reader.TokenType == JsonToken.Null
                ? null
                : reader.Value?.ToString().TrimEnd();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((string)value);
        }
    }
}
