using System;
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    /// <summary>
    /// Header fields sit in rows 3 to 6, in columns 1, 5, 8 and 11.
    /// </summary>
    internal class GLWritebackTemplateHeader : TemplateRow
    {
        [TemplateField("Connection", Required = true, Row = 3, Column = 1)]
        public String ConnectionName { get; set; }

        [TemplateField("GLWritebackTransactionDate", Required = true, Row = 4, Column = 1)]
        public DateTime? TransactionDate { get; set; }

        /// <summary>
        /// Computed in the sheet from the connection and the transaction date. It stays blank until
        /// both are filled in.
        /// </summary>
        [TemplateField(
            "GLWritebackPostPeriod",
            Format = "00-0000",
            Formula = "=IF(AND(connectionName<>\"\",TransactionDate<>\"\"),FINANCIALPERIODBYDATE(connectionName, TransactionDate),\"\")",
            Required = true,
            Row = 5,
            Column = 1)]
        public String PostPeriod { get; set; }

        [TemplateField("GLWritebackDescription", Required = true, Row = 6, Column = 1, MergeColumns = 3)]
        public String Description { get; set; }

        [TemplateField("GLWritebackBranch", Required = true, Row = 3, Column = 5)]
        public String Branch { get; set; }

        [TemplateField("GLWritebackLedger", Required = true, Row = 4, Column = 5)]
        public String Ledger { get; set; }

        [TemplateField("GLWritebackCurrency", Required = true, Row = 5, Column = 5)]
        public String Currency { get; set; }
        [TemplateField("GLWritebackAutoReverse", Required = true, Row = 6, Column = 5)]
        public Boolean? AutoReverse { get; set; }

        /// <summary>
        /// The text format "@" keeps the batch number as text, so leading zeros are not dropped.
        /// </summary>
        [TemplateField("GLWritebackLastBatchNbr", Format="@", Required = false, Row = 3, Column = 8)]
        public String LastBatchNbr { get; set; }

        [TemplateField("GLWritebackOpenAfterImport", Required = false, Row = 4, Column = 8)]
        public Boolean? OpenAfterImport { get; set; }

        [TemplateField("GLWritebackRelease", Required = false, Row = 5, Column = 8)]
        public Boolean? Release { get; set; }

        [TemplateField("GLWritebackCustomColumns", Required = false, Row = 6, Column = 8)]
        public Boolean? ImportCustomColumns { get; set; }

        [TemplateField("GLWritebackCreateTaxTransactions", Required = false, Row = 3, Column = 11)]
        public Boolean? CreateTaxTransactions { get; set; }

        [TemplateField("GLWritebackSkipTaxAmountValidation", Required = false, Row = 4, Column = 11)]
        public Boolean? SkipTaxAmountValidation { get; set; }
    }
}
