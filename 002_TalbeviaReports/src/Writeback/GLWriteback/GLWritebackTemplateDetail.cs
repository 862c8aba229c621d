using System;
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    /// <summary>
    /// Account and Subaccount are checked against the connection. Project and ProjectTask are
    /// checked only when the PM module is licensed.
    /// </summary>
    internal class GLWritebackTemplateDetail : TemplateRow
    {
        [TemplateField("GLWritebackBranch", Required = true, Width = 25)]
        public String Branch { get; set; }

        [TemplateField("GLWritebackAccount", Required = true, Width = 15)]
        public String Account { get; set; }

        [TemplateField("GLWritebackSubaccount", Required = true, Width = 15)]
        public String Subaccount { get; set; }

        [TemplateField("GLWritebackProject", Required = false, Width = 15)]
        public String Project { get; set; }

        [TemplateField("GLWritebackProjectTask", Required = false, Width = 22)]
        public String ProjectTask { get; set; }

        [TemplateField("GLWritebackCostCode", Required = false, Width = 15)]
        public String CostCode { get; set; }

        /// <summary>
        /// Accounting format: negatives are shown in parentheses and zero as a dash.
        /// </summary>
        [TemplateField("GLWritebackQty", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = false)]
        public Decimal? Qty { get; set; }

        [TemplateField("GLWritebackReferenceNbr", Required = false, Width = 25)]
        public String ReferenceNbr { get; set; }

        [TemplateField("GLWritebackUOM", Required = false)]
        public String Uom { get; set; }

        [TemplateField("GLWritebackDebitAmount", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = true, Width = 15)]
        public Decimal? DebitAmount { get; set; }

        [TemplateField("GLWritebackCreditAmount", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = true, Width = 15)]
        public Decimal? CreditAmount { get; set; }

        [TemplateField("GLWritebackTaxID", Required = false)]
        public String TaxID { get; set; }

        [TemplateField("GLWritebackTaxCategory", Required = false)]
        public String TaxCategory { get; set; }

        [TemplateField("GLWritebackTransactionDescription", Required = false, Width = 60)]
        public String TransactionDescription { get; set; }

        /// <summary>
        /// The only listed value is the text of this resource. Since the field is optional, it may
        /// also be left empty.
        /// </summary>
        [TemplateField("GLWritebackNonBillable", ValidationValues = new[] { "GLWritebackNonBillableChecked" }, Required = false, Width = 16)]
        public String NonBillable { get; set; }
    }
}
