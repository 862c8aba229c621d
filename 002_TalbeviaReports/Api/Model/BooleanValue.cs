using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// A field of an entity as the endpoint writes it: {"value": ...}.
    /// </summary>
    [DataContract]
    public class BooleanValue
    {
        public BooleanValue(bool? value = default(bool?))
        {
            Value = value;
        }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public bool? Value { get; set; }
    }
}
