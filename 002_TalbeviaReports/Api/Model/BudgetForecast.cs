using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// A project's budget forecast revision with its lines.
    /// </summary>
    [DataContract]
    public class BudgetForecast : Entity
    {
        [DataMember(Name = "Project", EmitDefaultValue = false)]
        public StringValue Project { get; set; }

        [DataMember(Name = "Revision", EmitDefaultValue = false)]
        public StringValue Revision { get; set; }

        [DataMember(Name = "ForecastDetails", EmitDefaultValue = false)]
        public List<ProjectBudgetForecastLine> ForecastDetails { get; set; }
    }
}
