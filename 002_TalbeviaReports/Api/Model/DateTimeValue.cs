using System;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// A field of an entity as the endpoint writes it: {"value": ...}.
    /// </summary>
    [DataContract]
    public class DateTimeValue
    {
        public DateTimeValue(DateTime? value = default(DateTime?))
        {
            Value = value;
        }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public DateTime? Value { get; set; }
    }
}
