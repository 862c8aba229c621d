using Autofac;
using Talbevia.Reports.Data;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Templates;
using Talbevia.Reports.Writeback.GLWriteback;

namespace Talbevia.Reports.Writeback.GLBudgetWriteback
{
    /// <summary>
    /// GL budget template of one connection and financial year. Besides the fixed columns, the
    /// detail table gets one amount column per period of the year, named Period1, Period2 and so
    /// on, which the rows read back as custom columns.
    /// </summary>
    internal class GLBudgetWritebackTemplate : Template<GLBudgetWritebackTemplateHeader, GLBudgetWritebackTemplateDetail>
    {
        internal const string PeriodColumnPrefix = "Period";
        private const string AmountFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
        private const int AmountColumnWidth = 15;

        public GLBudgetWritebackTemplate(Microsoft.Office.Interop.Excel.Worksheet activeWS) : base(activeWS)
        {
        }

        public override string Title => Resources.GLBudgetWritebackTitle;

        protected override System.Resources.ResourceManager ResourceManager => Resources.ResourceManager;

        public string DefaultConnectionName { get; set; }

        public int DefaultFinancialYear { get; set; }

        /// <summary>
        /// Number of period columns a new worksheet gets: the periods of the financial year.
        /// </summary>
        public int DefaultPeriodCount { get; set; }

        protected override void WriteTemplateInternal()
        {
            Worksheet.Range["ConnectionName"].Value2 = DefaultConnectionName;
            Worksheet.Range["FinancialYear"].Value2 = DefaultFinancialYear;
            Worksheet.Range["Release"].Value2 = Resources.TemplateBoolNo;

            WritePeriodColumns();
        }

        /// <summary>
        /// Appends the period columns to the detail table, each under a sheet name made like the
        /// names of the fixed columns, and makes the distributed amount the sum of the row's
        /// periods.
        /// </summary>
        private void WritePeriodColumns()
        {
            var table = GetListObjectFromWorksheet(Worksheet, TableName);

            for (int period = 1; period <= DefaultPeriodCount; period++)
            {
                var column = table.ListColumns.Add(Type.Missing, Type.Missing);
                column.Name = $"{Resources.Period} {period}";
                column.Range.ColumnWidth = AmountColumnWidth;
                _ = Worksheet.Names.Add(TableName + PeriodColumnPrefix + period, column.Range, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                column.DataBodyRange.NumberFormat = AmountFormat;
            }

            if (DefaultPeriodCount > 0)
            {
                Microsoft.Office.Interop.Excel.Range distributedAmount = Worksheet.Range[TableName + nameof(GLBudgetWritebackTemplateDetail.DistributedAmount), Type.Missing];
                table.ListColumns[distributedAmount.Column - table.DataBodyRange.Column + 1].DataBodyRange.Formula =
                    $"=SUM({table.Name}[@[{Resources.Period} 1]:[{Resources.Period} {DefaultPeriodCount}]])";
            }
        }

        /// <summary>
        /// A missing detail section, an unknown connection or a closed connection each return a
        /// single error at once; past those, the accounts and subaccounts of every row are checked
        /// against the connection's caches.
        /// </summary>
        protected override async Task<IReadOnlyCollection<TemplateValidationError>> GetValidationErrorsAsync(CancellationToken token)
        {
            var errors = new List<TemplateValidationError>();
            var data = ReadData();

            if (data.Detail.Count == 0)
            {
                errors.AddValidationError(Resources.GLWritebackHasNoDetail);
                return errors;
            }

            await GLWritebackTemplate.ValidateConnectionAndAccountsAsync(Worksheet, data.Header.ConnectionName,
                data.Detail.Select(r => (r.Account, r.Subaccount)), errors).ConfigureAwait(true);

            return errors;
        }
    }
}
