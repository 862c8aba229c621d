/*
 * Creates and deletes general-ledger journal batches in Acumatica, using one of two transports
 * chosen by the connection's UseOAuth flag. With OAuth, one contract-based REST client is used for
 * all transactions inside a concurrency scope; each transaction is put as an entity and can then
 * be released through a long-running action. Otherwise one SOAP screen session is logged in, each
 * transaction is turned into a command list submitted to screen GL301000, and the session is
 * logged out in a finally block. REST ApiException and SOAP FaultException failures are written to
 * each transaction's ErrorMessage, while other exceptions propagate, so callers read BatchNbr and
 * ErrorMessage after UploadAsync returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Talbevia.Reports.AcumaticaSoap;
using Talbevia.Reports.Api.Api;
using Talbevia.Reports.Api.Model;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.SoapApi;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    public class GLTransactionUpload : IGLTransactionUpload
    {
        /// <summary>
        /// Screen identifier used for every SOAP submit and for polling the process result.
        /// </summary>
        private const string GLTransactionScreenID = "GL301000";
        private const string HeaderView = "BatchModule";
        /// <summary>
        /// Declared internal rather than private, so the detail grid's view name can be used from
        /// elsewhere in the assembly.
        /// </summary>
        internal const string DetailView = "GLTranModuleBatNbr";

        private readonly IAcumaticaConnection _connection;
        /// <summary>
        /// Each call creates a new disposable authenticated REST wrapper, and UploadAsync and
        /// DeleteBatchAsync each dispose theirs with a using block.
        /// </summary>
        private readonly Func<IAuthenticatedApiDecorator<global::Talbevia.Reports.Api.Api.IJournalTransactionApi>> _transactionApiFactory;
        private readonly ILoginSoap _loginSoap;
        private readonly IGetScreenProcessResult _getScreenProcessResult;
        /// <summary>
        /// Builds a long-running-action processor bound to a given REST client; it is used only to
        /// invoke the release action.
        /// </summary>
        private readonly Func<global::Talbevia.Reports.Api.Api.IJournalTransactionApi, IProcessLongRunningActions<global::Talbevia.Reports.Api.Api.IJournalTransactionApi>> _processLongRunningActionsFactory;
        private readonly IConcurrentAcumaticaRequestScope _concurrentAcumaticaRequestScope;
        

        public GLTransactionUpload(IAcumaticaConnection connection, Func<IAuthenticatedApiDecorator<global::Talbevia.Reports.Api.Api.IJournalTransactionApi>> transactionApiFactory, ILoginSoap loginSoap, IGetScreenProcessResult getScreenProcessResult, Func<global::Talbevia.Reports.Api.Api.IJournalTransactionApi, IProcessLongRunningActions<global::Talbevia.Reports.Api.Api.IJournalTransactionApi>> processLongRunningActionsFactory, IConcurrentAcumaticaRequestScope concurrentAcumaticaRequestScope)
        {
            _connection = connection;
            _transactionApiFactory = transactionApiFactory;
            _loginSoap = loginSoap;
            _getScreenProcessResult = getScreenProcessResult;
            _processLongRunningActionsFactory = processLongRunningActionsFactory;
            _concurrentAcumaticaRequestScope = concurrentAcumaticaRequestScope;
        }



        /// <summary>
        /// Transactions are uploaded one after another in sequence order. A failure stored in one
        /// transaction's ErrorMessage does not stop the rest. The sequence is enumerated twice
        /// (Any, then foreach), so a lazily generated sequence runs twice.
        /// </summary>
        public async Task UploadAsync(IEnumerable<GLTransaction> transactions)
        {
            // With null input, transactions?.Any() yields null, which is not true, so both null
            // and empty input throw.
            if (transactions?.Any() != true)
            {
                throw new ArgumentException("Transaction list is empty.");
            }

            if (_connection.UseOAuth)
            {
                // The concurrency scope is entered before the client is created and is held for
                // the whole loop. Both are disposed in reverse order after the last transaction or
                // on the first exception that propagates.
                using (await _concurrentAcumaticaRequestScope.EnterAsync())
                using (var api = _transactionApiFactory())
                    foreach (var transaction in transactions)
                    {
                        await UploadTransactionContractBasedRestApi(api.Api, transaction);
                    }
            }
            else
            {
                // One SOAP session serves every transaction in the call.
                var screen = await _loginSoap.LoginAsync(_connection);
                try
                {
                    foreach(var transaction in transactions)
                        await UploadTransactionScreenApi(screen, transaction);
                }
                finally
                {
                    // If LoginAsync returned null, awaiting Task.CompletedTask skips the logout
                    // instead of throwing inside finally.
                    await (screen?.LogoutAsync() ?? Task.CompletedTask);
                }
            }
        }

        /// <summary>
        /// Maps the transaction to the REST model, puts it, copies back the batch number and id,
        /// and then releases the batch if requested. Only ApiException is caught. If the put
        /// succeeds and the release fails, BatchNbr and Id stay set alongside the error message.
        /// </summary>
        private async Task UploadTransactionContractBasedRestApi(global::Talbevia.Reports.Api.Api.IJournalTransactionApi api, GLTransaction tran)
        {
            try
            {
                var request = tran.ToApiModel();
                var result = await api.JournalTransactionPutEntityAsync(request);

                // BatchNbr comes from a wrapped field value, so a missing wrapper leaves it null.
                tran.BatchNbr = result.BatchNbr?.Value;
                tran.Id = result.Id;

                // This is the same condition the SOAP path uses to choose Release over Save.
                if (tran.Release && !tran.Hold)
                {
                    // The release action is built from the put result, so it targets the entity
                    // that was just created.
                    await _processLongRunningActionsFactory(api).ProcessLongRunningAction(c => c.JournalTransactionInvokeActionReleaseJournalTransactionAsyncWithHttpInfo(new ReleaseJournalTransaction(result)));
                }
            }
            catch (Api.Client.ApiException e)
            {
                tran.ErrorMessage = AcumaticaApiUtil.ParseRestApiErrorMessage(e);
            }
        }

        /// <summary>
        /// Builds one ordered command list and sends it in a single submit. The list clears the
        /// header, creates a new batch, sets header fields, adds detail rows, reads BatchNbr back,
        /// and finally saves or releases. Commands run in sequence, so header values must come
        /// before the lines and the BatchNbr read must come after them.
        /// </summary>
        private async Task UploadTransactionScreenApi(ScreenSoap screen, GLTransaction tran)
        {
            var commands = new List<Command>();

            //Select header row
            commands.Add(new Key { ObjectName = HeaderView, FieldName = "Module", Value = "=[BatchModule.Module]" });
            commands.Add(new Key { ObjectName = HeaderView, FieldName = "BatchNbr", Value = "=[BatchModule.BatchNbr]" });
            // Cancel discards any current record before the new-record value that follows.
            commands.Add(new AcumaticaSoap.Action { ObjectName = HeaderView, FieldName = "Cancel" });

            commands.Add(new Value { ObjectName = HeaderView, FieldName = "BatchNbr", Value = "<NEW>", Commit = true }); //New record
            // Hold and AutoReverse are always sent. The optional string header fields below are
            // sent only when non-empty, so any value the screen supplies for an omitted field is
            // not overwritten.
            commands.Add(new Value { ObjectName = HeaderView, FieldName = "Hold", Value = tran.Hold.ToString(AcumaticaApiUtil.FormatProvider) });

            if (!string.IsNullOrEmpty(tran.Branch))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "BranchID", Value = tran.Branch });
            }

            if (!string.IsNullOrEmpty(tran.Ledger))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "LedgerID", Value = tran.Ledger });
            }

            if (!string.IsNullOrEmpty(tran.Currency))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "CuryID", Value = tran.Currency });
            }

            if (tran.TransactionDate.HasValue)
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "DateEntered", Value = tran.TransactionDate.Value.ToString(AcumaticaApiUtil.FormatProvider) });
            }

            if (!string.IsNullOrEmpty(tran.PostPeriod))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "FinPeriodID", Value = tran.PostPeriod });
            }

            if (!string.IsNullOrEmpty(tran.Description))
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "Description", Value = tran.Description });
            }

            commands.Add(new Value { ObjectName = HeaderView, FieldName = "AutoReverse", Value = tran.AutoReverse.ToString(AcumaticaApiUtil.FormatProvider) });

            // Both tax flags are sent only when true; false sends nothing for that field.
            if (tran.CreateTaxTransactions)
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "CreateTaxTrans", Value = tran.CreateTaxTransactions.ToString(AcumaticaApiUtil.FormatProvider) });
            }

            if (tran.SkipTaxAmountValidation)
            {
                commands.Add(new Value { ObjectName = HeaderView, FieldName = "SkipTaxValidation", Value = tran.SkipTaxAmountValidation.ToString(AcumaticaApiUtil.FormatProvider) });
            }

            //Add details
            foreach (var detail in tran.Details.Where(l => Math.Round(l.DebitAmount ?? 0, 2) != 0 || Math.Round(l.CreditAmount ?? 0, 2) != 0))
            {
                // Only lines whose debit or credit is nonzero after rounding to two decimals reach
                // this point. For example, a line with debit 0.004 and no credit rounds to 0 and
                // is skipped, while a line with debit 0.01 is kept.
                AddTransactionDetailCommands(commands, detail);
            }

            //Get the batch number of the header row
            commands.Add(new Field { ObjectName = HeaderView, FieldName = "BatchNbr" });

            // Release is appended only after the BatchNbr read; in every other case the batch is
            // just saved.
            if (tran.Release && !tran.Hold)
            {
                commands.Add(new AcumaticaSoap.Action { ObjectName = HeaderView, FieldName = "Release" });
            }
            else
            {
                commands.Add(new AcumaticaSoap.Action { ObjectName = HeaderView, FieldName = "Save" });
            }

            try
            {
                // The code expects exactly one result element from this submit.
                var results = await screen.SubmitAsync(GLTransactionScreenID, commands.ToArray());
                // Waits on the screen's background process through the shared helper before
                // reading the results; ConfigureAwait(false) lets the continuation run off the
                // captured context.
                await _getScreenProcessResult.GetProcessResult(screen, GLTransactionScreenID).ConfigureAwait(false);
                // Any other result count throws a plain Exception. The FaultException catch below
                // does not handle it, so it propagates out of UploadAsync.
                if (results.Length == 1)
                {
                    /*[
                     * {
                     *  Type: panel
                     *  Containers: [{
                     *              Name: BatchSummary,
                     *              Fields: [{
                     *                          FieldName: BatchNbr,
                     *                          Value:.. tran num
                     *                       },..]
                     *              },..]
                     *  },..]
                     */
                    tran.BatchNbr = results[0].Containers.Single(c => c?.Name == "BatchSummary").Fields.Single(f => f?.FieldName == "BatchNbr").Value;
                }
                else
                {
                    throw new Exception("Submit to GL failed; nothing was returned.");
                }
            }
            catch (FaultException e)
            {
                // Only SOAP faults are turned into a per-transaction message here.
                tran.ErrorMessage = AcumaticaApiUtil.ParseScreenApiErrorMessage(e);
            }
        }

        /// <summary>
        /// Appends a NewRow command followed by that row's fields. AccountID and NonBillable are
        /// always sent, and other fields only when present. The amount value carries Commit and is
        /// the last command for the row.
        /// </summary>
        private void AddTransactionDetailCommands(List<Command> commands, GLTransactionDetail line)
        {
            commands.Add(new NewRow { ObjectName = DetailView }); //add detail row

            if (!string.IsNullOrEmpty(line.Branch))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "BranchID", Value = line.Branch });
            }

            commands.Add(new Value { ObjectName = DetailView, FieldName = "AccountID", Value = line.Account });

            if (!string.IsNullOrEmpty(line.Subaccount))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "SubID", Value = line.Subaccount });
            }

            if (!string.IsNullOrEmpty(line.Project))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "ProjectID", Value = line.Project });
            }

            if (!string.IsNullOrEmpty(line.ProjectTask))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "TaskID", Value = line.ProjectTask });
            }

            if (!string.IsNullOrEmpty(line.CostCode))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "CostCodeID", Value = line.CostCode });
            }

            commands.Add(new Value { ObjectName = DetailView, FieldName = "NonBillable", Value = line.NonBillable.ToString(AcumaticaApiUtil.FormatProvider) });

            if (!string.IsNullOrEmpty(line.ReferenceNbr))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "RefNbr", Value = line.ReferenceNbr });
            }

            // A null or zero Qty is omitted.
            if ((line.Qty ?? 0) != 0)
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "Qty", Value = line.Qty.Value.ToString(AcumaticaApiUtil.FormatProvider) });
            }

            if (!string.IsNullOrEmpty(line.Uom))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "UOM", Value = line.Uom });
            }

            if (!string.IsNullOrEmpty(line.TransactionDescription))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "TranDesc", Value = line.TransactionDescription });
            }

            if (!string.IsNullOrEmpty(line.TaxCategory))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "TaxCategoryID", Value = line.TaxCategory });
            }

            if (!string.IsNullOrEmpty(line.TaxID))
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "TaxID", Value = line.TaxID });
            }

            // Each custom column key is used directly as the screen field name. A double is
            // formatted with the shared provider, a string passes through unchanged, and any other
            // type, including null, sends a null Value.
            if (line.CustomColumns != null)
            {
                foreach (var col in line.CustomColumns)
                {
                    var value = col.Value switch
                    {
                        double doubleValue => doubleValue.ToString(AcumaticaApiUtil.FormatProvider),
                        string stringValue => stringValue,
                        _ => null,
                    };

                    commands.Add(new Value { ObjectName = DetailView, FieldName = col.Key, Value = value });
                }
            }

            // Debit wins: if the debit is nonzero, no credit is sent for this row. These checks
            // compare unrounded amounts, unlike the two-decimal filter in
            // UploadTransactionScreenApi.
            if ((line.DebitAmount ?? 0) != 0)
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "CuryDebitAmt", Value = line.DebitAmount.Value.ToString(AcumaticaApiUtil.FormatProvider), Commit = true });
            }
            else if ((line.CreditAmount ?? 0) != 0)
            {
                commands.Add(new Value { ObjectName = DetailView, FieldName = "CuryCreditAmt", Value = line.CreditAmount.Value.ToString(AcumaticaApiUtil.FormatProvider), Commit = true });
            }
        }

        /// <summary>
        /// Deletes one GL batch by number. The REST path addresses the entity by the key "GL/" +
        /// batchNbr and, unlike upload, does not enter the concurrency scope. The SOAP path writes
        /// the number into the header key and invokes Delete. Neither path catches exceptions.
        /// </summary>
        public async Task DeleteBatchAsync(string batchNbr)
        {
            if (_connection.UseOAuth)
            {
                using (var api = _transactionApiFactory())
                    await api.Api.JournalTransactionDeleteByKeysAsync(new[] { "GL/" + batchNbr }.ToList());
            }
            else
            {
                var screen = await _loginSoap.LoginAsync(_connection);
            

                var commands = new List<Command>
                {
                    new Key { ObjectName = HeaderView, FieldName = "Module", Value = "=[BatchModule.Module]" },
                    new Key { ObjectName = HeaderView, FieldName = "BatchNbr", Value = "=[BatchModule.BatchNbr]" },
                    new AcumaticaSoap.Action { ObjectName = HeaderView, FieldName = "Cancel" },

                    new Value { ObjectName = HeaderView, FieldName = "BatchNbr", Value = batchNbr, Commit = true },
                    new AcumaticaSoap.Action { ObjectName = HeaderView, FieldName = "Delete" }
                };
                try
                {
                    await screen.SubmitAsync(GLTransactionScreenID, commands.ToArray());
                }
                finally
                {
                    // Logout runs even if the submit throws.
                    await screen.LogoutAsync();

                }
            }
        }
    }
}
