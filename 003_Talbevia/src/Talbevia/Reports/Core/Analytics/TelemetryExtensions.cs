using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;

namespace Talbevia.Reports.Core.Analytics
{
    public static class TelemetryExtensions
    {
        /// <summary>
        /// Flattens an object into telemetry fields: a string dictionary is returned as a copy,
        /// any other dictionary by its entries, any other object by its public instance
        /// properties and fields. Simple values are written with the invariant culture, nested
        /// objects as JSON, null stays null. A null object gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> ToTelemetryDictionary(this object value)
        {
            var result = new Dictionary<string, string>();
            switch (value)
            {
                case null:
                    return result;
                case IDictionary<string, string> stringDictionary:
                    foreach (var pair in stringDictionary)
                        result[pair.Key] = pair.Value;
                    return result;
                case IDictionary dictionary:
                    foreach (DictionaryEntry entry in dictionary)
                        result[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToTelemetryValue(entry.Value);
                    return result;
            }

            var type = value.GetType();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;

                result[property.Name] = ToTelemetryValue(property.GetValue(value));
            }

            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                result[field.Name] = ToTelemetryValue(field.GetValue(value));
            }

            return result;
        }

        private static string ToTelemetryValue(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case DateTime dateTime:
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
                case Enum _:
                case Guid _:
                case TimeSpan _:
                    return value.ToString();
                case IConvertible convertible:
                    return convertible.ToString(CultureInfo.InvariantCulture);
                default:
                    return JsonConvert.SerializeObject(value);
            }
        }
    }
}
