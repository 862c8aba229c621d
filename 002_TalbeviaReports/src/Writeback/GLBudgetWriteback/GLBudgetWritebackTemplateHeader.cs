/*
 * Describes the header block of the GL budget writeback template, with each field pinned by its
 * attribute to a fixed cell: connection, branch, ledger and financial year in rows 3 to 6 of
 * column 1, and an optional release flag at row 3, column 4.
 */
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Writeback.GLBudgetWriteback
{
    class GLBudgetWritebackTemplateHeader : TemplateRow
    {
        [TemplateField("Connection", Required = true, Row = 3, Column = 1)]
        public string ConnectionName { get; set; }

        [TemplateField("GLWritebackBranch", Required = true, Row = 4, Column = 1)]
        public string Branch { get; set; }

        [TemplateField("GLWritebackLedger", Required = true, Row = 5, Column = 1)]
        public string Ledger { get; set; }

        [TemplateField("GLBudgetWritebackFinancialYear", Required = true, Row = 6, Column = 1)]
        public int? FinancialYear { get; set; }

        [TemplateField("GLBudgetWritebackRelease", Required = false, Row = 3, Column = 4)]
        public bool? Release { get; set; }
    }
}
