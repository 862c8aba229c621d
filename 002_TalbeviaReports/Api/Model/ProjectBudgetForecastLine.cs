using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// One line of a budget forecast: a task, account group, cost code and inventory item in one
    /// financial period, with its original and revised figures.
    /// </summary>
    [DataContract]
    public class ProjectBudgetForecastLine : Entity
    {
        [DataMember(Name = "Project", EmitDefaultValue = false)]
        public StringValue Project { get; set; }

        [DataMember(Name = "Revision", EmitDefaultValue = false)]
        public StringValue Revision { get; set; }

        [DataMember(Name = "ProjectTask", EmitDefaultValue = false)]
        public StringValue ProjectTask { get; set; }

        [DataMember(Name = "AccountGroup", EmitDefaultValue = false)]
        public StringValue AccountGroup { get; set; }

        [DataMember(Name = "CostCode", EmitDefaultValue = false)]
        public StringValue CostCode { get; set; }

        [DataMember(Name = "InventoryID", EmitDefaultValue = false)]
        public StringValue InventoryID { get; set; }

        [DataMember(Name = "FinancialPeriod", EmitDefaultValue = false)]
        public StringValue FinancialPeriod { get; set; }

        [DataMember(Name = "Description", EmitDefaultValue = false)]
        public StringValue Description { get; set; }

        [DataMember(Name = "OriginalBudgetedAmount", EmitDefaultValue = false)]
        public DecimalValue OriginalBudgetedAmount { get; set; }

        [DataMember(Name = "OriginalBudgetedQuantity", EmitDefaultValue = false)]
        public DecimalValue OriginalBudgetedQuantity { get; set; }

        [DataMember(Name = "RevisedBudgetedAmount", EmitDefaultValue = false)]
        public DecimalValue RevisedBudgetedAmount { get; set; }

        [DataMember(Name = "RevisedBudgetedQuantity", EmitDefaultValue = false)]
        public DecimalValue RevisedBudgetedQuantity { get; set; }
    }
}
