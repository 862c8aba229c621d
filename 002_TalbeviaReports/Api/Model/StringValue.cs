using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// A field of an entity as the endpoint writes it: {"value": ...}.
    /// </summary>
    [DataContract]
    public class StringValue
    {
        public StringValue(string value = default(string))
        {
            Value = value;
        }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public string Value { get; set; }
    }
}
