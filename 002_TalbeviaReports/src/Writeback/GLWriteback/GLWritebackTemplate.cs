using Autofac;
using Talbevia.Reports.Data;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.ExcelInterop.Templates;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    /// <summary>
    /// Journal entry template. Validation checks each detail row against the caches of the
    /// connection named in the header.
    /// </summary>
    internal class GLWritebackTemplate : Template<GLWritebackTemplateHeader, GLWritebackTemplateDetail>
    {
        public GLWritebackTemplate(Microsoft.Office.Interop.Excel.Worksheet activeWS) : base(activeWS)
        {
        }

        public override string Title => Resources.GLWritebackTitle;

        protected override System.Resources.ResourceManager ResourceManager => Resources.ResourceManager;

        protected override void WriteTemplateInternal()
        {
            // The base layout is written first. The named cells below are filled in afterwards.
            // If several connections are loaded, the first one is used. If none are loaded, the
            // connection cell stays empty.
            IEnumerable<AcumaticaConnection> connections = Common.GetLoadedConnections(Common.ExcelApplication.ActiveWorkbook);
            if (connections.Any())
                Worksheet.Range["ConnectionName"].Value2 = connections.First().Name;

            Worksheet.Range["TransactionDate"].Value2 = DateTime.Today;
            Worksheet.Range["OpenAfterImport"].Value2 = Resources.TemplateBoolYes;
            Worksheet.Range["Release"].Value2 = Resources.TemplateBoolNo;
            Worksheet.Range["AutoReverse"].Value2 = Resources.TemplateBoolNo;
            Worksheet.Range["ImportCustomColumns"].Value2 = Resources.TemplateBoolNo;
        }

        /// <summary>
        /// A missing detail section, an unknown connection or a closed connection each return a
        /// single error at once. Past those checks, errors from every row are collected rather than
        /// stopping at the first.
        /// </summary>
        protected override async Task<IReadOnlyCollection<TemplateValidationError>> GetValidationErrorsAsync(System.Threading.CancellationToken token)
        {
            List<TemplateValidationError> errors = new List<TemplateValidationError>();
            TemplateData<GLWritebackTemplateHeader, GLWritebackTemplateDetail> data = ReadData();

            if (data.Detail.Count == 0)
            {
                errors.AddValidationError(Resources.GLWritebackHasNoDetail);
                return errors;
            }

            var connection = await ValidateConnectionAndAccountsAsync(Worksheet, data.Header.ConnectionName,
                data.Detail.Select(r => (r.Account, r.Subaccount)), errors).ConfigureAwait(true);
            if (connection == null)
            {
                return errors;
            }

            IComponentContext scopedContext = Common.GetConnectionScope(connection).Context;

            // The license is read only after the account checks. Project checks run only when the
            // PM module is licensed.
            var licensedFeatures = await Common.GetLicenseStatusForUrlAsync(connection.Url, true).ConfigureAwait(true);
            var licensedModules = licensedFeatures.LicensedModules;

            if (licensedModules.Contains("PM"))
            {
                // The project caches are warmed only when at least one row names a project or a
                // task.
                if (data.Detail.Where(r => !string.IsNullOrWhiteSpace(r.Project) || !string.IsNullOrWhiteSpace(r.ProjectTask)).Any())
                {
                    ICache<String, ProjectTask> projectTasksCache = scopedContext.Resolve<ICache<String, ProjectTask>>();
                    ICache<String, Project> projectsCache = scopedContext.Resolve<ICache<String, Project>>();
                    await projectTasksCache.WarmupAsync().ConfigureAwait(true);
                    await projectsCache.WarmupAsync().ConfigureAwait(true);

                    foreach (var row in data.Detail)
                    {
                        // A project is looked up only when a task is given, so a row with a
                        // project and no task is not checked here.
                        if (!string.IsNullOrWhiteSpace(row.ProjectTask))
                        {
                            Project proj = string.IsNullOrWhiteSpace(row.Project) ? null : await projectsCache.GetAsync(row.Project.TrimEnd()).ConfigureAwait(true);

                            if (proj != null)
                            {
                                // The key has the form "ProjectID|TaskCD". With a segmented key
                                // the dashes are removed, e.g. ProjectID 42 and task "01-A " give
                                // "42|01A".
                                var task = await projectTasksCache.GetAsync($"{proj.ProjectID.ToString()}|" +
                                                (projectTasksCache.HasSegmentedKey ? row.ProjectTask.Replace("-", "").TrimEnd() : row.ProjectTask.TrimEnd()))
                                                .ConfigureAwait(true);

                                // Any status other than the exact text "Active" is reported as
                                // inactive.
                                if (task == null)
                                    errors.AddValidationError(Resources.ProjectTaskNotFound, row.ProjectTask, proj.ProjectCD.Trim());
                                else if (task.Status != "Active")
                                    errors.AddValidationError(Resources.GLWritebackInactiveProjectTask, task.TaskCD.Trim(), proj.ProjectCD.Trim());
                            }
                            else
                            {
                                errors.AddValidationError(Resources.ProjectNotFound, row.Project);
                            }
                        }
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Returns an empty string when the workbook has no LastBatchNbr cell.
        /// </summary>
        internal string GetLastBatchNbr()
        {
            try
            {
                return Worksheet.Range["LastBatchNbr"].Value2;
            }
            catch (COMException)
            {
                // May happen if this cell does not exist in the workbook
                // Ignore
                return String.Empty;
            }
        }

        /// <summary>
        /// Does nothing when the workbook has no LastBatchNbr cell.
        /// </summary>
        internal void SetLastBatchNbr(string batchNbr)
        {
            try
            {
                Worksheet.Range["LastBatchNbr"].Value2 = batchNbr;
            }
            catch (COMException)
            {
                // May happen if this cell does not exist in the workbook
                // Ignore
            }
        }
    
        /// <summary>
        /// The checks the GL and GL budget templates share: an unknown or closed connection adds its
        /// error and gives null; otherwise every row's account and subaccount is looked up in the
        /// connection's caches, the errors collected, and the connection returned.
        /// </summary>
        internal static async Task<AcumaticaConnection> ValidateConnectionAndAccountsAsync(Microsoft.Office.Interop.Excel.Worksheet worksheet, string connectionName,
            IEnumerable<(string Account, string Subaccount)> rows, List<TemplateValidationError> errors)
        {
            IFindConnection connectionFinder = Common.Container.Resolve<IFindConnection>();
            AcumaticaConnection connection = connectionFinder.FindByName(worksheet.Parent.Name as String, connectionName);

            if (connection == null)
            {
                errors.AddValidationError(Resources.ConnectionNotFoundInWorkbook, connectionName);
                return null;
            }

            if (connection.Status != ConnectionStatus.Connected)
            {
                errors.AddValidationError(Resources.ConnectionNotOpen, connectionName);
                return null;
            }

            IComponentContext scopedContext = Common.GetConnectionScope(connection).Context;
            ICache<String, Account> accountsCache = scopedContext.Resolve<ICache<String, Account>>();
            ICache<String, Subaccount> subaccountsCache = scopedContext.Resolve<ICache<String, Subaccount>>();

            foreach (var row in rows)
            {
                // Blank accounts are skipped here. Trailing spaces are trimmed for the lookup, but
                // the message shows the value as typed.
                if (!string.IsNullOrWhiteSpace(row.Account))
                {
                    var acct = await accountsCache.GetAsync(row.Account.TrimEnd()).ConfigureAwait(true);
                    if (acct == null)
                        errors.AddValidationError(Resources.AccountNotFound, row.Account);
                    else if (!acct.Active)
                        errors.AddValidationError(Resources.AccountInactive, row.Account);
                }

                if (!string.IsNullOrWhiteSpace(row.Subaccount))
                {
                    var subacct = await subaccountsCache.GetAsync(row.Subaccount.TrimEnd()).ConfigureAwait(true);
                    if (subacct == null)
                        errors.AddValidationError(Resources.SubAccountNotFound, row.Subaccount);
                    else if (!subacct.Active)
                        errors.AddValidationError(Resources.SubAccountInactive, row.Subaccount);
                }
            }

            return connection;
        }
    }
}
