using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// A field of an entity as the endpoint writes it: {"value": ...}.
    /// </summary>
    [DataContract]
    public class DecimalValue
    {
        public DecimalValue(decimal? value = default(decimal?))
        {
            Value = value;
        }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public decimal? Value { get; set; }
    }
}
