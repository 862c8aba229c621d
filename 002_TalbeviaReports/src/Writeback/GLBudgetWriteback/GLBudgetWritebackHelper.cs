using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;
using Talbevia.Reports.ExcelInterop.Templates;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Writeback.GLBudgetWriteback
{
    internal static class GLBudgetWritebackHelper
    {
        /// <summary>
        /// Flow: validate the template, resolve the connection and licence, then upload the budget
        /// over the screen SOAP API in a long-running process. A null selection imports every
        /// detail row, otherwise only the rows on the given sheet rows.
        /// </summary>
        public static async Task ImportTemplateAsync(Worksheet worksheet, IReadOnlyCollection<int> selectedRows)
        {
            var template = new GLBudgetWritebackTemplate(worksheet);

            var validationErrors = await template.ValidateTemplateAsync(selectedRows, default);
            if (validationErrors.Any())
            {
                throw new TalbeviaException(validationErrors.Select(e => e.Message).Distinct().JoinBy(Environment.NewLine)) { Title = Resources.GLBudgetWritebackSheet, ShouldOfferStackTraceDetails = false };
            }

            // The worksheet is read in the macro context.
            await _switchToMacroContext.Value.YieldAsync();
            var data = template.ReadData(selectedRows);

            var connection = Common.Container.Resolve<IFindConnection>().FindByName(worksheet.Parent.Name as string, data.Header.ConnectionName);

            if (connection == null)
            {
                throw new TalbeviaException(Resources.ConnectionNotFoundInWorkbook.Format(data.Header.ConnectionName)) { Title = Resources.GLBudgetWritebackSheet, ShouldOfferStackTraceDetails = false };
            }
            else if (connection.Status != ConnectionStatus.Connected)
            {
                throw new ConnectionDisconnectedException(connection) { Title = Resources.GLBudgetWritebackSheet, ShouldOfferStackTraceDetails = false };
            }

            // The budget goes through the screen SOAP API, which signs in with the user's password;
            // an SSO connection has none.
            if (connection.UseOAuth)
            {
                throw new TalbeviaException(Resources.GLBudgetWritebackSSONotSupported) { Title = Resources.GLBudgetWritebackSheet, ShouldOfferStackTraceDetails = false };
            }

            // A licence that lists the module "XX" blocks the upload, as for journal transactions.
            var status = await Common.GetLicenseStatusForUrlAsync(connection.Url, true);
            if (status.LicensedModules.Contains("XX"))
            {
                throw new TalbeviaException(Resources.LicenseFeatureRestricted) { Title = Resources.GLBudgetWritebackSheet, ShouldOfferStackTraceDetails = false };
            }

            var budget = ToGLBudget(data, worksheet.Name);
            var upload = Common.Container.Resolve<IConnectionScopeResolver>().Resolve<IGLBudgetUpload>(connection);

            // Cancelling stops the wait, not necessarily the upload already in progress.
            await Common.Container.Resolve<IStartLongRunningProcess>()
                .ExecuteAsync(progress =>
                    upload.UploadAsync(budget, progress)
                        .WaitOrCancel(progress.CancellationToken)
                );

            if (!string.IsNullOrEmpty(budget.ErrorMessage))
            {
                throw new TalbeviaException(Resources.ErrorImportingBudget + Environment.NewLine + budget.ErrorMessage) { Title = Resources.GLBudgetWritebackSheet, ShouldOfferStackTraceDetails = false };
            }
        }

        /// <summary>
        /// Blank amounts count as zero. A row's period amounts are its Period1, Period2... columns
        /// in order; with no period columns the budget sends none. Rows without an account are no
        /// budget lines: the distributed amount's formula fills every row of the table.
        /// </summary>
        private static GLBudget ToGLBudget(TemplateData<GLBudgetWritebackTemplateHeader, GLBudgetWritebackTemplateDetail> data, string name)
        {
            var budget = new GLBudget
            {
                Name = name,
                Branch = data.Header.Branch,
                Ledger = data.Header.Ledger,
                FinancialYear = data.Header.FinancialYear.GetValueOrDefault(),
                Release = data.Header.Release,
            };

            budget.Details.AddRange(data.Detail.Where(row => !string.IsNullOrWhiteSpace(row.Account)).Select(row => new GLBudgetDetail
            {
                Account = row.Account,
                Subaccount = row.Subaccount,
                Amount = row.Amount ?? 0,
                AmountByPeriod = GetAmountByPeriod(row),
            }));

            return budget;
        }

        private static decimal[] GetAmountByPeriod(GLBudgetWritebackTemplateDetail row)
        {
            var amounts = new List<decimal>();
            for (int period = 1; row.CustomColumns.TryGetValue(GLBudgetWritebackTemplate.PeriodColumnPrefix + period, out var value); period++)
            {
                amounts.Add(Convert.ToDecimal(value ?? 0m, CultureInfo.InvariantCulture));
            }

            return amounts.Count > 0 ? amounts.ToArray() : null;
        }

        private static Lazy<ISwitchToMacroContext> _switchToMacroContext = new Lazy<ISwitchToMacroContext>(() => Common.Container.Resolve<ISwitchToMacroContext>());
    }
}
