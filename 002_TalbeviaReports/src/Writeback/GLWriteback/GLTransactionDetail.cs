using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Api.Model;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    /// <summary>
    /// One line of a journal batch.
    /// </summary>
    public class GLTransactionDetail
    {
        public string Branch { get; set; }

        public string Account { get; set; }

        public string Subaccount { get; set; }

        public string Project { get; set; }

        public string ProjectTask { get; set; }

        public string CostCode { get; set; }

        public bool NonBillable { get; set; }

        public string ReferenceNbr { get; set; }

        public decimal? Qty { get; set; }

        public string Uom { get; set; }

        public string TransactionDescription { get; set; }

        public string TaxCategory { get; set; }

        public string TaxID { get; set; }

        public decimal? DebitAmount { get; set; }

        public decimal? CreditAmount { get; set; }

        /// <summary>
        /// Values of the line's extra columns by field name of the detail view; null when custom
        /// columns are not imported.
        /// </summary>
        public Dictionary<string, object> CustomColumns { get; set; }

        /// <summary>
        /// The line as the REST API's journal transaction line, with the values the screen upload
        /// sends: a zero quantity is left out, and of two amounts only the debit goes. Custom
        /// columns go as custom fields of the detail view; a number as a decimal field, text as a
        /// string field, anything else as an empty string field.
        /// </summary>
        public JournalTransactionDetail ToApiModel()
        {
            var detail = new JournalTransactionDetail
            {
                BranchID = ToStringValue(Branch),
                Account = new StringValue(Account),
                Subaccount = ToStringValue(Subaccount),
                Project = ToStringValue(Project),
                ProjectTask = ToStringValue(ProjectTask),
                CostCode = ToStringValue(CostCode),
                NonBillable = new BooleanValue(NonBillable),
                ReferenceNbr = ToStringValue(ReferenceNbr),
                Qty = (Qty ?? 0) != 0 ? new DecimalValue(Qty) : null,
                UOM = ToStringValue(Uom),
                TransactionDescription = ToStringValue(TransactionDescription),
                TaxCategory = ToStringValue(TaxCategory),
                TaxID = ToStringValue(TaxID),
            };

            if ((DebitAmount ?? 0) != 0)
            {
                detail.DebitAmount = new DecimalValue(DebitAmount);
            }
            else if ((CreditAmount ?? 0) != 0)
            {
                detail.CreditAmount = new DecimalValue(CreditAmount);
            }

            if (CustomColumns != null)
            {
                detail.Custom = new Dictionary<string, Dictionary<string, CustomField>>
                {
                    [GLTransactionUpload.DetailView] = CustomColumns.ToDictionary(
                        col => col.Key,
                        col => col.Value switch
                        {
                            double doubleValue => new CustomField("CustomDecimalField", (decimal)doubleValue),
                            string stringValue => new CustomField("CustomStringField", stringValue),
                            _ => new CustomField("CustomStringField", null),
                        }),
                };
            }

            return detail;
        }

        /// <summary>
        /// Empty texts are left out of the request, as the screen upload leaves them unset.
        /// </summary>
        internal static StringValue ToStringValue(string value) => string.IsNullOrEmpty(value) ? null : new StringValue(value);
    }
}
