using System.Linq;
using Talbevia.Reports.ExcelInterop.Templates;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    internal static class GLWritebackTemplateDataExtensions
    {
        /// <summary>
        /// The batch the journal template describes. Unset header flags count as no; a line is
        /// non-billable when its cell holds the "checked" value of the list; the lines' extra
        /// columns go along only when the header asks for custom columns.
        /// </summary>
        public static GLTransaction ToGLTransaction(this TemplateData<GLWritebackTemplateHeader, GLWritebackTemplateDetail> data)
        {
            var header = data.Header;
            var transaction = new GLTransaction
            {
                Branch = header.Branch,
                Ledger = header.Ledger,
                Currency = header.Currency,
                TransactionDate = header.TransactionDate,
                PostPeriod = header.PostPeriod,
                Description = header.Description,
                AutoReverse = header.AutoReverse ?? false,
                Release = header.Release ?? false,
                CreateTaxTransactions = header.CreateTaxTransactions ?? false,
                SkipTaxAmountValidation = header.SkipTaxAmountValidation ?? false,
            };

            transaction.Details.AddRange(data.Detail.Select(row => new GLTransactionDetail
            {
                Branch = row.Branch,
                Account = row.Account,
                Subaccount = row.Subaccount,
                Project = row.Project,
                ProjectTask = row.ProjectTask,
                CostCode = row.CostCode,
                NonBillable = row.NonBillable == Resources.GLWritebackNonBillableChecked,
                ReferenceNbr = row.ReferenceNbr,
                Qty = row.Qty,
                Uom = row.Uom,
                TransactionDescription = row.TransactionDescription,
                TaxCategory = row.TaxCategory,
                TaxID = row.TaxID,
                DebitAmount = row.DebitAmount,
                CreditAmount = row.CreditAmount,
                CustomColumns = header.ImportCustomColumns == true ? row.CustomColumns : null,
            }));

            return transaction;
        }
    }
}
