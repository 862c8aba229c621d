/*
 * Holds one budget worksheet to upload: its header values, its detail rows, whether to release it,
 * and the error text from a failed upload.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.Writeback.GLBudgetWriteback
{
    internal class GLBudget
    {
        public List<GLBudgetDetail> Details { get; } = new List<GLBudgetDetail>();

        public string Name { get; set; }

        public bool? Release { get; set; }

        public string Branch { get; set; }

        public string Ledger { get; set; }

        public int FinancialYear { get; set; }

        public string ErrorMessage { get; set; }
    }
}
