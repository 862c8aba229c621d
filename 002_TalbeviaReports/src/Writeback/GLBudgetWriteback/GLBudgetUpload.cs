/*
 * Writes a GLBudget into Acumatica through the screen-based SOAP API. UploadAsync logs in, runs
 * UploadBudget, and logs out whatever happens. UploadBudget first calls
 * GetCurrentBudgetConfigurationAndAdjustKeyLength, which exports the rows already stored for the
 * branch, ledger and year, normalizes each detail's account and subaccount in place, and returns
 * the existing keys. It then sets the header filter, submits the details in batches that each end
 * with Save, and, when Release is true, calls ReleaseBudget to select and process the same rows on
 * the release screen. Server faults end up in budget.ErrorMessage instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Autofac;
using Talbevia.Reports.AcumaticaSoap;
using Talbevia.Reports.Connection.AcumaticaVersion;
using Talbevia.Reports.SoapApi;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Writeback.GLBudgetWriteback
{
    internal class GLBudgetUpload : IGLBudgetUpload
    {
        /// <summary>
        /// GL302010 takes the header filter and the detail rows; GL505510 is used only by
        /// ReleaseBudget to process them.
        /// </summary>
        private const string GLBudgetScreenID = "GL302010";
        private const string GLBudgetReleaseScreenID = "GL505510";

        private const string HeaderView = "Filter";
        /// <summary>
        /// DetailView and ReleaseBudgetView hold the same view name but are sent to different
        /// screens.
        /// </summary>
        private const string DetailView = "BudgetArticles";
        private const string ReleaseBudgetView = "BudgetArticles";

        /// <summary>
        /// Used both to log in and to look up the connection scope that supplies the account and
        /// subaccount caches.
        /// </summary>
        private AcumaticaConnection _connection;
        private readonly ILoginSoap _loginSoap;
        private readonly IGetScreenProcessResult _getScreenProcessResult;
        private readonly IIs2020R2OrNewer _is2020R2OrNewer;

        public GLBudgetUpload(AcumaticaConnection connection, ILoginSoap loginSoap, IGetScreenProcessResult getScreenProcessResult
            , IIs2020R2OrNewer is2020R2OrNewer)
        {
            _connection = connection;
            _loginSoap = loginSoap;
            _getScreenProcessResult = getScreenProcessResult;
            _is2020R2OrNewer = is2020R2OrNewer;
        }

        /// <summary>
        /// A null budget throws before any login. Only FaultException is caught, so its parsed text
        /// lands in budget.ErrorMessage and the call completes normally. Any other exception
        /// propagates, after the finally block has logged out.
        /// </summary>
        public async Task UploadAsync(GLBudget budget, IReportProgress progress)
        {
            if (budget == null)
            {
                throw new ArgumentException("Budget is empty.");
            }

            ScreenSoap screen = await _loginSoap.LoginAsync(_connection);

            try
            {
                await UploadBudget(screen, budget, progress);
            }
            catch (FaultException ex)
            {
                budget.ErrorMessage = AcumaticaApiUtil.ParseScreenApiErrorMessage(ex);
            }
            finally
            {
                await screen.LogoutAsync();
            }
        }

        /// <summary>
        /// Must start with the configuration call. It rewrites Account and Subaccount of every
        /// detail and returns the concatenated keys of rows that already exist, which decides below
        /// whether a detail gets a NewRow or updates an existing row.
        /// </summary>
        private async Task UploadBudget(ScreenSoap screen, GLBudget budget, IReportProgress progress)
        {
            HashSet<string> budgetAccounts = await GetCurrentBudgetConfigurationAndAdjustKeyLength(screen, budget);

            List<Command> commands = new List<Command>();

            // Branch and ledger are sent only when set, the same way as in the export request.
            if (!string.IsNullOrEmpty(budget.Branch))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "BranchID", Value = budget.Branch });
            }

            if (!string.IsNullOrEmpty(budget.Ledger))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "LedgerID", Value = budget.Ledger });
            }

            commands.Add(new Value { ObjectName = HeaderView, FieldName = "FinYear", Value = budget.FinancialYear.ToString(AcumaticaApiUtil.FormatProvider) });
            commands.Add(new Value { ObjectName = HeaderView, FieldName = "ShowTree", Value = "False" });
            commands.Add(new Value { ObjectName = HeaderView, FieldName = "CompareToBranchID", Value = string.Empty });
            commands.Add(new Value { ObjectName = HeaderView, FieldName = "CompareToLedgerID", Value = string.Empty, Commit = false });

            // Submitting the header on its own sets the filter that the detail batches below are
            // entered under.
            await screen.SubmitAsync(GLBudgetScreenID, commands.ToArray());

            progress?.Report(string.Format(Properties.Resources.ImportingBudgetWorksheet, budget.Name));

            // Counts submitted batches for the progress percentage.
            int i = 0;

            IEnumerable<IEnumerable<GLBudgetDetail>> glBudgetDetails;

            if (await _is2020R2OrNewer.IsNewerAsync())
            {
                // Split budget entries into batches of 10 because of performance.
                glBudgetDetails = budget.Details.SplitInBatch(10);
            }
            else
            {
                // Because in the previous versions of Acumatica splitting wasn't allowed, we have to create own batches with one entry to avoid splitting.
                glBudgetDetails = budget.Details.Where(x => !budgetAccounts.Contains(x.Account + x.Subaccount)).Select(x => new GLBudgetDetail[] { x })
                                .Concat(budget.Details.Where(x => budgetAccounts.Contains(x.Account + x.Subaccount)).SplitInBatch(10));
            }

            // commands is reused: after Clear, each batch starts with the two Key commands, then
            // the per-item values, then a Save action, and goes to the server in one SubmitAsync.
            foreach (var batch in glBudgetDetails)
            {
                commands.Clear();

                // These Key commands make AccountID and SubID identify the row that the following
                // values address.
                commands.Add(new Key { ObjectName = DetailView, FieldName = "AccountID", Value = "=[BudgetArticles.AccountID]" });
                commands.Add(new Key { ObjectName = DetailView, FieldName = "SubID", Value = "=[BudgetArticles.SubID]" });

                foreach (GLBudgetDetail item in batch)
                {
                    // A detail whose concatenated key was not in the export is added as a new row;
                    // a matching one is updated in place. Example: account "1000" padded to width
                    // 10 plus sub "000000" is looked up as "1000      000000".
                    if (!budgetAccounts.Contains(item.Account + item.Subaccount))
                    {
                        commands.Add(new NewRow { ObjectName = DetailView });
                    }

                    commands.Add(new Value { ObjectName = DetailView, FieldName = "AccountID", Value = item.Account, Commit = true });

                    if (!string.IsNullOrEmpty(item.Subaccount))
                    {
                        commands.Add(new Value { ObjectName = DetailView, FieldName = "SubID", Value = item.Subaccount, Commit = true });
                    }

                    commands.Add(new Value { ObjectName = DetailView, FieldName = "Amount", Value = item.Amount.ToString(AcumaticaApiUtil.FormatProvider) });

                    // Period fields are one-based (Period1, Period2, ...) while the array is
                    // zero-based, and only the last period value commits. When AmountByPeriod is
                    // null, the lifted comparison j <= null is false, so no period is sent. For 12
                    // amounts, Period12 carries Commit = true.
                    for (int j = 1; j <= item.AmountByPeriod?.Length; j++)
                    {
                        commands.Add(new Value { ObjectName = DetailView, FieldName = "Period" + j.ToString(AcumaticaApiUtil.FormatProvider), Value = item.AmountByPeriod[j - 1].ToString(AcumaticaApiUtil.FormatProvider), Commit = j == item.AmountByPeriod.Length });
                    }
                }

                // Save is appended as the batch's final command, so each batch is saved on its
                // own.
                Command[] batchCommands = commands.Append(new AcumaticaSoap.Action { ObjectName = HeaderView, FieldName = "Save" })
                                        .ToArray();

                await screen.SubmitAsync(GLBudgetScreenID, batchCommands);

                // The percentage counts ten details per batch and is capped at 100. Example: with
                // 25 details, the second batch gives 2*10/25*100 = 80, and the third gives 120,
                // shown as 100.
                progress?.Report(string.Format(Properties.Resources.ImportingBudgetWorksheet, budget.Name) + " (" +
                    Math.Min((((++i) * 10) / (double)budget.Details.Count * 100), 100).ToString("N0") + "%)");
            }

            // Release budget after uploading batch.
            if (budget.Release == true)
            {
                progress?.Report(string.Format(Properties.Resources.ReleasingBudget, budget.Name));
                // Runs after every batch has been saved, inside the same logged-in session.
                await ReleaseBudget(screen, budget);
            }
        }        

        /// <summary>
        /// Sends everything in one submit: five Key commands on branch, ledger, year, account and
        /// subaccount, then for each detail the five values followed by Selected = True with
        /// Commit, and finally the Process action. It then waits on the process result through
        /// IGetScreenProcessResult. Account and Subaccount are the values already normalized during
        /// upload.
        /// </summary>
        private async Task ReleaseBudget(ScreenSoap screen, GLBudget budget)
        {
            List<Command> commands = new List<Command>();

            commands.Add(new Key { ObjectName = ReleaseBudgetView, FieldName = "BranchID", Value = "=[BudgetArticles.BranchID]" });
            commands.Add(new Key { ObjectName = ReleaseBudgetView, FieldName = "LedgerID", Value = "=[BudgetArticles.LedgerID]" });
            commands.Add(new Key { ObjectName = ReleaseBudgetView, FieldName = "FinYear", Value = "=[BudgetArticles.FinYear]" });
            commands.Add(new Key { ObjectName = ReleaseBudgetView, FieldName = "AccountID", Value = "=[BudgetArticles.AccountID]" });
            commands.Add(new Key { ObjectName = ReleaseBudgetView, FieldName = "SubID", Value = "=[BudgetArticles.SubID]" });

            foreach (GLBudgetDetail item in budget.Details)
            {
                commands.Add(new Value { ObjectName = ReleaseBudgetView, FieldName = "BranchID", Value = budget.Branch });
                commands.Add(new Value { ObjectName = ReleaseBudgetView, FieldName = "LedgerID", Value = budget.Ledger });
                commands.Add(new Value { ObjectName = ReleaseBudgetView, FieldName = "FinYear", Value = budget.FinancialYear.ToString(AcumaticaApiUtil.FormatProvider) });
                commands.Add(new Value { ObjectName = ReleaseBudgetView, FieldName = "AccountID", Value = item.Account });
                commands.Add(new Value { ObjectName = ReleaseBudgetView, FieldName = "SubID", Value = item.Subaccount });

                commands.Add(new Value { ObjectName = ReleaseBudgetView, FieldName = "Selected", Value = "True", Commit = true });
            }

            commands.Add(new AcumaticaSoap.Action { ObjectName = ReleaseBudgetView, FieldName = "Process" });

            await screen.SubmitAsync(GLBudgetReleaseScreenID, commands.ToArray());

            await _getScreenProcessResult.GetProcessResult(screen, GLBudgetReleaseScreenID);
        }

        /// <summary>
        /// Exports AccountID and SubID of the rows stored for the budget's branch, ledger and year,
        /// and returns them as a set of account-plus-subaccount strings. As a side effect, it
        /// normalizes every detail's Account and Subaccount so the same concatenation matches those
        /// strings.
        /// </summary>
        private async Task<HashSet<string>> GetCurrentBudgetConfigurationAndAdjustKeyLength(ScreenSoap screen, GLBudget budget)
        {
            // Get current budget entries using Export with HeaderView parameters and BudgetArticles.AccountID, BudgetArticles.SubID fields selected.
            List<Command> commands = new List<Command>();

            if (!string.IsNullOrEmpty(budget.Branch))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "BranchID", Value = budget.Branch });
            }

            if (!string.IsNullOrEmpty(budget.Ledger))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "LedgerID", Value = budget.Ledger });
            }

            // Answers Yes to any confirmation the screen raises during the export.
            commands.Add(new Answer { ObjectName = HeaderView, Value = "='Yes'" });

            commands.Add(new Value { ObjectName = HeaderView, FieldName = "FinYear", Value = budget.FinancialYear.ToString(AcumaticaApiUtil.FormatProvider) });
            commands.Add(new Value { ObjectName = HeaderView, FieldName = "ShowTree", Value = "False" });
            commands.Add(new Value { ObjectName = HeaderView, FieldName = "CompareToBranchID", Value = string.Empty });
            commands.Add(new Value { ObjectName = HeaderView, FieldName = "CompareToLedgerID", Value = string.Empty, Commit = false });
            commands.Add(new Field { ObjectName = DetailView, FieldName = "AccountID" });
            commands.Add(new Field { ObjectName = DetailView, FieldName = "SubID" });

            ExportRequest request = new ExportRequest(GLBudgetScreenID, commands.ToArray(), null, 0, false, true);

            ExportResponse response = await screen.ExportAsync(request);


            // Key lengths stay 0 when the export returns no rows. Padding below is then skipped
            // and the set stays empty, so every detail is treated as new.
            int accountKeyLength = 0;
            int subaccountKeyLength = 0;

            var existingBudgetAccounts = new HashSet<string>();

            for (int i = 0; i < response.ExportResult.Length; i++)
            {
                // Lengths are read only from the first row, taking its AccountID and SubID as the
                // width every exported key has.
                if (i == 0)
                {
                    accountKeyLength = response.ExportResult[i][0].Length;
                    subaccountKeyLength = response.ExportResult[i][1].Length;
                }

                existingBudgetAccounts.Add(response.ExportResult[i][0] + response.ExportResult[i][1]);
            }

            // Only the HasSegmentedKey flags of these caches are used here.
            var accountsCache = Common.GetConnectionScope(_connection).Context.Resolve<Service.ICache<string, Data.Account>>();
            var subaccountsCache = Common.GetConnectionScope(_connection).Context.Resolve<Service.ICache<string, Data.Subaccount>>();

            foreach (GLBudgetDetail item in budget.Details)
            {
                // Remove segment separator if keys are segmented.
                if (accountsCache.HasSegmentedKey)
                {
                    // Example: segmented account "10-00" becomes "1000".
                    item.Account = item.Account?.Replace("-", "");
                }

                if (accountKeyLength > 0)
                {
                    // Shorter values are right-padded with spaces to the exported width; for
                    // example, "1000" with width 10 gains six spaces. Longer values and null are
                    // left as they are, since null?.Length < n is false.
                    if (item.Account?.Length < accountKeyLength)
                    {
                        item.Account = item.Account.PadRight(accountKeyLength);
                    }
                }

                // Remove segment separator if keys are segmented.
                if (subaccountsCache.HasSegmentedKey)
                {
                    item.Subaccount = item.Subaccount?.Replace("-", "");
                }

                if (subaccountKeyLength > 0)
                {
                    // Same normalization as for Account, so a detail's concatenated key can match
                    // an exported one.
                    if (item.Subaccount?.Length < subaccountKeyLength)
                    {
                        item.Subaccount = item.Subaccount.PadRight(subaccountKeyLength);
                    }
                }
            }

            return existingBudgetAccounts;
        }        
    }
}
