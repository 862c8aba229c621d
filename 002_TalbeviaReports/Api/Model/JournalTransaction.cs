using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Api.Model
{
    /// <summary>
    /// A GL batch. The server gives BatchNbr when the batch is created.
    /// </summary>
    [DataContract]
    public class JournalTransaction : Entity
    {
        [DataMember(Name = "BatchNbr", EmitDefaultValue = false)]
        public StringValue BatchNbr { get; set; }

        [DataMember(Name = "Module", EmitDefaultValue = false)]
        public StringValue Module { get; set; }

        [DataMember(Name = "BranchID", EmitDefaultValue = false)]
        public StringValue BranchID { get; set; }

        [DataMember(Name = "LedgerID", EmitDefaultValue = false)]
        public StringValue LedgerID { get; set; }

        [DataMember(Name = "CurrencyID", EmitDefaultValue = false)]
        public StringValue CurrencyID { get; set; }

        [DataMember(Name = "TransactionDate", EmitDefaultValue = false)]
        public DateTimeValue TransactionDate { get; set; }

        [DataMember(Name = "PostPeriod", EmitDefaultValue = false)]
        public StringValue PostPeriod { get; set; }

        [DataMember(Name = "Description", EmitDefaultValue = false)]
        public StringValue Description { get; set; }

        [DataMember(Name = "Hold", EmitDefaultValue = false)]
        public BooleanValue Hold { get; set; }

        [DataMember(Name = "AutoReversing", EmitDefaultValue = false)]
        public BooleanValue AutoReversing { get; set; }

        [DataMember(Name = "CreateVATTransaction", EmitDefaultValue = false)]
        public BooleanValue CreateVATTransaction { get; set; }

        [DataMember(Name = "SkipVATAmountValidation", EmitDefaultValue = false)]
        public BooleanValue SkipVATAmountValidation { get; set; }

        [DataMember(Name = "Details", EmitDefaultValue = false)]
        public List<JournalTransactionDetail> Details { get; set; }
    }
}
