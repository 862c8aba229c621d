/*
 * Serializes objects to indented JSON and back, with property names lowercased, through one shared
 * settings instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Talbevia.Reports.Util
{
    public static class LowerCaseJsonSerializer
    {
        /// <summary>
        /// Defines how to convert json strings to/from CLR objects.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
                                            {
                                                ContractResolver = new LowercaseContractResolver()
                                            };

        public static string SerializeObject(object o)
        {
            return JsonConvert.SerializeObject(o, Formatting.Indented, Settings);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public class LowercaseContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Applied to each member name, so a property FirstName is written as firstname;
            /// ToLower uses the current culture.
            /// </summary>
            protected override string ResolvePropertyName(string propertyName)
            {
                return propertyName.ToLower();
            }
        }
    }
}
