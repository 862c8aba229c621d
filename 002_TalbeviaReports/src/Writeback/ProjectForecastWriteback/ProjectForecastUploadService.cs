/*
 * Drives the upload of everything the writeback collector gathered, once collecting has stopped.
 * Collected entries are grouped by connection. For each connection, the forecast line entries are
 * uploaded in batches through a connection-scoped IProjectForecastUploadLines, and then the
 * update-budget entries are sent through a connection-scoped IProjectForecastUpdateBudget. After
 * each call the affected entries get a success or error status, which
 * ProjectForecastWritebackService later returns for their cells. The first error stops the whole
 * upload and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Data;
using Talbevia.Reports.Functions;
using Talbevia.Reports.Properties;
using Talbevia.Reports.Util;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    public class ProjectForecastUploadService : IProjectForecastUpload
    {
        private readonly IWritebackDataCollector _writebackDataCollector;
        private readonly IConnectionScopeResolver _connectionScopeResolver;

        public ProjectForecastUploadService(IWritebackDataCollector writebackDataCollector, IConnectionScopeResolver connectionScopeResolver)
        {
            _writebackDataCollector = writebackDataCollector;
            _connectionScopeResolver = connectionScopeResolver;
        }

        public async Task UploadAsync(IReportProgress reportProgress)
        {
            if (_writebackDataCollector.IsActive)
            {
                throw new InvalidOperationException(
                    "Cannot upload project forecasts while the writeback data collector is still active.");
            }

            if (!_writebackDataCollector.CollectedData.Any())
                throw new EmptyProjectForecastCollectorException();

            var lineIndex = 0;
            // lineCount counts every collected entry across all connections, including
            // update-budget entries and entries with a null entity. lineIndex is not reset per
            // connection, so the percentage reported below runs over the whole upload.
            var lineCount = _writebackDataCollector.CollectedData.Count();
            var writebackDatasPerConnection = _writebackDataCollector.CollectedData.GroupBy(data => data.Connection, data => data);
            foreach (IGrouping<AcumaticaConnection, WritebackData> writebackDataGroup  in writebackDatasPerConnection)
            {
                reportProgress.Report(Resources.ProjectForecastWritebackProgressStart, writebackDataGroup.Key.Name);

                var writebackDatasToUpload = writebackDataGroup.Where(data => data.Entity != null && data.Entity is ProjectForecastLineWritebackDto);
                if (writebackDatasToUpload.Any())
                {
                    var uploadLines = _connectionScopeResolver.Resolve<IProjectForecastUploadLines>(writebackDataGroup.Key);
                    // Each batch from SplitInBatch with size 10 becomes one UploadAsync call, so
                    // lines with the same project and revision that land in different batches are
                    // sent as separate models.
                    foreach (var writebackDataBatchOfLines in writebackDatasToUpload.SplitInBatch(10))
                    {
                        try
                        {
                            await uploadLines.UploadAsync(writebackDataBatchOfLines.Select(data => (ProjectForecastLineWritebackDto)data.Entity));
                            UpdateWritebackDatasStatus(writebackDataBatchOfLines, Resources.ProjectForecastWritebackLineStatusSuccess);
                        }
                        catch (Exception ex)
                        {
                            UpdateWritebackDatasStatus(writebackDataBatchOfLines, string.Format(Resources.FunctionError, Resources.ProductName, ex.Message));
                            throw;
                        }
                        // lineIndex counts batches, so batches times 10 stands in for lines: with
                        // 25 entries the reports read 40, 80 and then 120, which is capped to 100.
                        reportProgress.Report(Resources.ProjectForecastWritebackProgressLines, writebackDataGroup.Key.Name, Math.Min((++lineIndex * 10) * 1d / lineCount * 100, 100).ToString("N0"));
                    }
                }


                // Budget updates for a connection run only after all of its line batches have
                // succeeded.
                var budgetsWritebackData = writebackDataGroup.Where(data => data.Entity != null && data.Entity is ProjectForecastUpdateBudgetWritebackDto);
                if (budgetsWritebackData.Any())
                {
                    var updateBudgetsService = _connectionScopeResolver.Resolve<IProjectForecastUpdateBudget>(writebackDataGroup.Key);
                    reportProgress.Report(Resources.ProjectForecastWritebackProgressBudgets, writebackDataGroup.Key.Name);
                    try
                    {
                        await updateBudgetsService.UpdateAsync(budgetsWritebackData.Select(e => (ProjectForecastUpdateBudgetWritebackDto)e.Entity));
                        UpdateWritebackDatasStatus(budgetsWritebackData, Resources.ProjectForecastWritebackBudgetUpdateStatusSuccess);
                    }
                    catch (Exception ex)
                    {
                        UpdateWritebackDatasStatus(budgetsWritebackData, string.Format(Resources.FunctionError, Resources.ProductName, ex.Message));
                        throw;
                    }
                }

            }
        }

        internal static void UpdateWritebackDatasStatus(IEnumerable<WritebackData> writebackDatas, string status)
        {
            foreach (var writebackData in writebackDatas)
            {
                writebackData.Status = status;
            }
        }
    }
}
