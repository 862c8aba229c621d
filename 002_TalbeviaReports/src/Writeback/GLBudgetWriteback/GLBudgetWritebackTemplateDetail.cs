/*
 * Describes one detail row of the GL budget writeback template: account and subaccount as text,
 * and the budget amount and distributed amount as nullable decimals, each tied by its
 * TemplateField attribute to a required column with a set width.
 */
using System.Runtime.InteropServices;
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Writeback.GLBudgetWriteback
{
    class GLBudgetWritebackTemplateDetail : TemplateRow
    {
        [TemplateField("GLWritebackAccount", Required = true, Width = 15)]
        public string Account { get; set; }

        [TemplateField("GLWritebackSubaccount", Required = true, Width = 15)]
        public string Subaccount { get; set; }

        /// <summary>
        /// The format is a four-section Excel number format for positive, negative, zero and text
        /// values, with negatives shown in parentheses.
        /// </summary>
        [TemplateField("GLBudgetWritebackAmount", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = true, Width = 15)]
        public decimal? Amount { get; set; }

        [TemplateField("GLBudgetWritebackDistributedAmount", Format = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)", Required = true, Width = 19)]
        public decimal? DistributedAmount { get; set; }
    }
}
