using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// A field outside the endpoint's definition: its type name (CustomStringField,
    /// CustomDecimalField, ...) and its value.
    /// </summary>
    [DataContract]
    public class CustomField
    {
        public CustomField(string type = default(string), object value = default(object))
        {
            Type = type;
            Value = value;
        }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string Type { get; set; }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public object Value { get; set; }
    }
}
