/*
 * Uploads project forecast lines for one connection. The converter groups the lines into
 * BudgetForecast models, details without a cost code get the default cost code, and each model is
 * sent with a PUT. API errors become a MissingCustomizationPackageException naming the connection
 * URL when the parsed message contains a set marker, and a plain Exception carrying the parsed
 * message otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Reports.Api.Api;
using Talbevia.Reports.Api.Model;
using Talbevia.Reports.Data;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.Service;
using Talbevia.Reports.Util;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    public class ProjectForecastUploadLinesService : IProjectForecastUploadLines
    {
        private readonly IProjectForecastModelConverter _projectForecastModelConverter;
        private readonly ICache<string, CostCode> _costCodeCache;
        private readonly Func<IAuthenticatedApiDecorator<IBudgetForecastApi>> _projectForecastApiFactory;
        private readonly AsyncLazy<string> _defaultCostCode;
        private readonly AcumaticaConnection _connection;

        public ProjectForecastUploadLinesService(IProjectForecastModelConverter projectForecastModelConverter, ICache<string, CostCode> costCodeCache, Func<IAuthenticatedApiDecorator<IBudgetForecastApi>> projectForecastApiFactory, AcumaticaConnection connection)
        {
            _projectForecastModelConverter = projectForecastModelConverter;
            _costCodeCache = costCodeCache;
            _projectForecastApiFactory = projectForecastApiFactory;
            // The delegate warms the cost code cache and takes the code of the first cached entry
            // flagged Default; First throws InvalidOperationException when no cached code is
            // flagged.
            _defaultCostCode = new AsyncLazy<string>(async () =>
            {
                await _costCodeCache.WarmupAsync();
                return _costCodeCache.Values.First(code => code.Default).CostCodeCD;
            });
            _connection = connection;
        }

        public async Task UploadAsync(IEnumerable<ProjectForecastLineWritebackDto> writebackLines)
        {
            var forecasts = _projectForecastModelConverter.Convert(writebackLines);
            using var api = _projectForecastApiFactory();

            try
            {
                // The models are enumerated only once here, so the cost code set on a model is the
                // one its PUT sends; a failure stops the remaining models, and the earlier ones
                // have already been sent.
                foreach (var model in forecasts)
                {
                    await DefaultCostCodeIfNeededAsync(model);
                    await api.Api.BudgetForecastPutEntityAsync(model);
                }
            }
            catch (Talbevia.Reports.Api.Client.ApiException ex)
            {
                var errorMessage = AcumaticaApiUtil.ParseRestApiErrorMessage(ex);
                if (errorMessage.Contains("[Talbevia/18.200.001]"))
                {
                    throw new MissingCustomizationPackageException(_connection.Url);
                }

                throw new Exception(errorMessage);
            }
        }

        private async Task DefaultCostCodeIfNeededAsync(BudgetForecast model)
        {
            // A null detail list is treated as empty, and the default cost code is awaited for
            // each detail that has no cost code.
            foreach (var detail in model.ForecastDetails?.Where(detail => detail.CostCode == null) ?? Enumerable.Empty<ProjectBudgetForecastLine>())
            {
                detail.CostCode = new StringValue(await _defaultCostCode.Value);
            }
        }
    }
}
