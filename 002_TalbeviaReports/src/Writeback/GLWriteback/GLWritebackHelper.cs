/*
 * Handles the Excel button actions for the GL writeback sheet: adding a new templated worksheet,
 * and importing a sheet as a single GL batch. An import validates the template, asks for
 * confirmation if the sheet already records a batch number, and finds the sheet's named connection
 * in the workbook. It then checks that connection's status and license and uploads through
 * IGLTransactionUpload inside a cancellable long-running process. On success the new batch number
 * is stored on the sheet and the batch is either opened or reported; failures surface as
 * TalbeviaException. Services are resolved lazily from the shared container.
 */
using System;
using System.Linq;
using Autofac;
using Microsoft.Office.Interop.Excel;
using System.Threading.Tasks;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ErrorHandling;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.ExcelInterop;
using Talbevia.Reports.Mvvm.Services;
using Talbevia.Reports.Util;
using Talbevia.Reports.Util.Concurrency;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Service;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Concurrency;
using Talbevia.Reports.ExcelInterop.Mvvm.Services;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    internal static class GLWritebackHelper
    {
        #region Excel button event handlers

        /// <summary>
        /// Adds a worksheet named from resources to the active workbook and writes the blank
        /// template onto it.
        /// </summary>
        public static async Task OnNewWorksheetClickAsync()
        {
            await new GLWritebackTemplate(Common.Container.Resolve<IAddWorksheetToActiveWorkbook>().AddNewWorksheetToActiveWorkbook(Resources.GLWritebackSheet)).WriteTemplateAsync();
        }

        public static async Task ImportGLWritebackAsync(Worksheet worksheet)
        {
            var template = new GLWritebackTemplate(worksheet);

            // Validate contents of the worksheet
            var validationErrors = await template.ValidateTemplateAsync(null, default);
            // Validation messages are deduplicated and joined with newlines into a single
            // exception.
            if (validationErrors.Any())
            {
                throw new TalbeviaException(validationErrors.Select(e => e.Message).Distinct().JoinBy(Environment.NewLine)) { Title = Resources.GLWritebackSheet, ShouldOfferStackTraceDetails = false };
            }

            var lastBatchNbr = template.GetLastBatchNbr();
            // Yields to the macro context before the confirmation dialog and the Excel cursor
            // changes that follow.
            await _switchToMacroContext.Value.YieldAsync();
            if (!string.IsNullOrEmpty(lastBatchNbr))
            {
                // The confirmation appears only when Excel alerts are on. With alerts off, or with
                // no Excel application, the import goes ahead without asking.
                if (Common.ExcelApplication?.DisplayAlerts ?? false)
                {
                    if (_showConfirmationDialog.Value.ShowConfirmationOkCancel(Resources.GLWritebackSheet, String.Format(Resources.BatchPreviouslyCreatedConfirmation, lastBatchNbr)) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }

            try
            {
                // The wait cursor is reset in finally, including when an exception is thrown.
                Common.ExcelApplication.Cursor = XlMousePointer.xlWait;
                var data = template.ReadData();

                // Find connection by name
                var findConnection = Common.Container.Resolve<IFindConnection>();
                // The lookup uses the workbook's name together with the connection name read from
                // the sheet header.
                var connection = findConnection.FindByName(worksheet.Parent.Name as string, data.Header.ConnectionName);

                if (connection == null)
                {
                    throw new TalbeviaException(Resources.ConnectionNotFoundInWorkbook.Format(data.Header.ConnectionName)) { Title = Resources.GLWritebackSheet, ShouldOfferStackTraceDetails = false };
                }
                else if (connection.Status != ConnectionStatus.Connected)
                {
                    throw new ConnectionDisconnectedException(connection) { Title = Resources.GLWritebackSheet, ShouldOfferStackTraceDetails = false };
                }

                // Check license
                var status = await Common.GetLicenseStatusForUrlAsync(connection.Url, true);
                // If this module code is among the licensed modules, the import is blocked.
                if (status.LicensedModules.Contains("XX"))
                {
                    throw new TalbeviaException(Resources.LicenseFeatureRestricted) { Title = Resources.GLWritebackSheet, ShouldOfferStackTraceDetails = false };
                }

                // The upload service is resolved through the connection scope for the connection
                // found above.
                var upload = Common.Container.Resolve<IConnectionScopeResolver>().Resolve<IGLTransactionUpload>(connection);
                var transactions = new System.Collections.Generic.List<GLTransaction>();
                var transaction = data.ToGLTransaction();

                transactions.Add(transaction);

                // WaitOrCancel lets the progress token end the wait. The outcome is then read from
                // the transaction object, not from a return value.
                await Common.Container.Resolve<IStartLongRunningProcess>()
                    .ExecuteAsync(progress =>
                        upload.UploadAsync(transactions)
                            .WaitOrCancel(progress.CancellationToken)
                    );

                // Success requires both no error message and a batch number. A result with neither
                // reaches the error branch with an empty message appended.
                if (string.IsNullOrEmpty(transaction.ErrorMessage) && !string.IsNullOrEmpty(transaction.BatchNbr))
                {
                    template.SetLastBatchNbr(transaction.BatchNbr);

                    if (data.Header.OpenAfterImport == true)
                    {
                        // Opens the Acumatica screen GL301000 for the new batch, passing the
                        // tenant, module GL and the batch number in the query string.
                        System.Diagnostics.Process.Start(connection.Url + "/?CompanyID=" + connection.Tenant + "&ScreenId=GL301000&" + "Module=GL&" + "BatchNbr=" + transaction.BatchNbr);
                    }
                    else
                    {
                        _messageBoxService.Value.ShowOrScheduleInfo(Resources.GLWritebackSheet, Resources.BatchCreatedSuccessfully.Format(transaction.BatchNbr));
                    }
                }
                else
                {
                    throw new TalbeviaException(Resources.ErrorCreatingBatch + transaction.ErrorMessage) { Title = Resources.GLWritebackSheet, ShouldOfferStackTraceDetails = false };
                }
            }
            finally
            {
                Common.ExcelApplication.Cursor = XlMousePointer.xlDefault;
            }
        }

        /// <summary>
        /// Imports whichever sheet is currently active.
        /// </summary>
        public static Task OnImportClick()
        {
            return ImportGLWritebackAsync(Common.ExcelApplication.ActiveSheet);
        }

        /// <summary>
        /// These Lazy fields delay resolution from the container until first use.
        /// </summary>
        private static Lazy<INonThreadSafeShowMessageBox> _showConfirmationDialog = new Lazy<INonThreadSafeShowMessageBox>(() => Common.Container.Resolve<INonThreadSafeShowMessageBox>());
        private static Lazy<IMessageBoxService> _messageBoxService = new Lazy<IMessageBoxService>(() => Common.Container.Resolve<IMessageBoxService>());
        private static Lazy<ISwitchToMacroContext> _switchToMacroContext = new Lazy<ISwitchToMacroContext>(() => Common.Container.Resolve<ISwitchToMacroContext>());
        private static Lazy<IMessageBoxErrorHandler> _messageBoxErrorHandler = new Lazy<IMessageBoxErrorHandler>(() => Common.Container.Resolve<IMessageBoxErrorHandler>());
        #endregion
    }
}
