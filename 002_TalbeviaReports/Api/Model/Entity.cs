using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// What every record of the endpoint carries besides its own fields: its id, and the fields that
    /// are not part of the endpoint, by view name and field name.
    /// </summary>
    [DataContract]
    public abstract class Entity
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        [DataMember(Name = "custom", EmitDefaultValue = false)]
        public Dictionary<string, Dictionary<string, CustomField>> Custom { get; set; }
    }
}
