using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// One line of a GL batch. Fields the endpoint doesn't define go in Custom under the view
    /// GLTranModuleBatNbr.
    /// </summary>
    [DataContract]
    public class JournalTransactionDetail : Entity
    {
        [DataMember(Name = "BranchID", EmitDefaultValue = false)]
        public StringValue BranchID { get; set; }

        [DataMember(Name = "Account", EmitDefaultValue = false)]
        public StringValue Account { get; set; }

        [DataMember(Name = "Subaccount", EmitDefaultValue = false)]
        public StringValue Subaccount { get; set; }

        [DataMember(Name = "Project", EmitDefaultValue = false)]
        public StringValue Project { get; set; }

        [DataMember(Name = "ProjectTask", EmitDefaultValue = false)]
        public StringValue ProjectTask { get; set; }

        [DataMember(Name = "CostCode", EmitDefaultValue = false)]
        public StringValue CostCode { get; set; }

        [DataMember(Name = "NonBillable", EmitDefaultValue = false)]
        public BooleanValue NonBillable { get; set; }

        [DataMember(Name = "ReferenceNbr", EmitDefaultValue = false)]
        public StringValue ReferenceNbr { get; set; }

        [DataMember(Name = "Qty", EmitDefaultValue = false)]
        public DecimalValue Qty { get; set; }

        [DataMember(Name = "UOM", EmitDefaultValue = false)]
        public StringValue UOM { get; set; }

        [DataMember(Name = "TransactionDescription", EmitDefaultValue = false)]
        public StringValue TransactionDescription { get; set; }

        [DataMember(Name = "TaxCategory", EmitDefaultValue = false)]
        public StringValue TaxCategory { get; set; }

        [DataMember(Name = "TaxID", EmitDefaultValue = false)]
        public StringValue TaxID { get; set; }

        [DataMember(Name = "DebitAmount", EmitDefaultValue = false)]
        public DecimalValue DebitAmount { get; set; }

        [DataMember(Name = "CreditAmount", EmitDefaultValue = false)]
        public DecimalValue CreditAmount { get; set; }
    }
}
