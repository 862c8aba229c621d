using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Reports.Api.Model;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    /// <summary>
    /// One journal batch to upload. BatchNbr, Id and ErrorMessage are filled in by the upload.
    /// </summary>
    public class GLTransaction
    {
        public List<GLTransactionDetail> Details { get; } = new List<GLTransactionDetail>();

        public string Branch { get; set; }

        public string Ledger { get; set; }

        public string Currency { get; set; }

        public DateTime? TransactionDate { get; set; }

        public string PostPeriod { get; set; }

        public string Description { get; set; }

        public bool Hold { get; set; }

        /// <summary>
        /// Releases the batch after it is saved, unless it is on hold.
        /// </summary>
        public bool Release { get; set; }

        public bool AutoReverse { get; set; }

        public bool CreateTaxTransactions { get; set; }

        public bool SkipTaxAmountValidation { get; set; }

        public string BatchNbr { get; set; }

        /// <summary>
        /// Record id the REST API gave the saved batch.
        /// </summary>
        public Guid? Id { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// The batch as the REST API's journal transaction, with the values the screen upload
        /// sends: empty texts and unset flags are left out, and so are the lines whose amounts both
        /// round to zero.
        /// </summary>
        public JournalTransaction ToApiModel()
        {
            return new JournalTransaction
            {
                Hold = new BooleanValue(Hold),
                BranchID = GLTransactionDetail.ToStringValue(Branch),
                LedgerID = GLTransactionDetail.ToStringValue(Ledger),
                CurrencyID = GLTransactionDetail.ToStringValue(Currency),
                TransactionDate = TransactionDate.HasValue ? new DateTimeValue(TransactionDate) : null,
                PostPeriod = GLTransactionDetail.ToStringValue(PostPeriod),
                Description = GLTransactionDetail.ToStringValue(Description),
                AutoReversing = new BooleanValue(AutoReverse),
                CreateVATTransaction = CreateTaxTransactions ? new BooleanValue(true) : null,
                SkipVATAmountValidation = SkipTaxAmountValidation ? new BooleanValue(true) : null,
                Details = Details
                    .Where(l => Math.Round(l.DebitAmount ?? 0, 2) != 0 || Math.Round(l.CreditAmount ?? 0, 2) != 0)
                    .Select(l => l.ToApiModel())
                    .ToList(),
            };
        }
    }
}
