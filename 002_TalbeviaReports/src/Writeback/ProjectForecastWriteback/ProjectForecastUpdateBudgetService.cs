/*
 * Sends the update-budget-balance action for each collected project and revision pair. Each DTO is
 * converted through the model converter and sent to the budget forecast API one request at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Talbevia.Reports.Api.Api;
using Talbevia.Reports.Api.Model;
using Talbevia.Reports.Connection;
using Talbevia.Reports.Data;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.Util;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    public class ProjectForecastUpdateBudgetService : IProjectForecastUpdateBudget
    {
        private readonly IProjectForecastUpdateBudgetModelConverter _modelConverter;
        private readonly Func<IAuthenticatedApiDecorator<IBudgetForecastApi>> _projectForecastApiFactory;
        private readonly IConcurrentAcumaticaRequestScope _concurrentAcumaticaRequestScope;

        public ProjectForecastUpdateBudgetService(IProjectForecastUpdateBudgetModelConverter modelConverter,
            Func<IAuthenticatedApiDecorator<IBudgetForecastApi>> projectForecastApiFactory,
            IConcurrentAcumaticaRequestScope concurrentAcumaticaRequestScope)
        {
            _modelConverter = modelConverter;
            _projectForecastApiFactory = projectForecastApiFactory;
            _concurrentAcumaticaRequestScope = concurrentAcumaticaRequestScope;
        }

        public async Task UpdateAsync(IEnumerable<ProjectForecastUpdateBudgetWritebackDto> updateDtos)
        {
            // The concurrent request scope is entered before the API client is created and, by the
            // order of the using statements, released after the client is disposed, so the whole
            // run of actions stays inside the scope.
            using (await _concurrentAcumaticaRequestScope.EnterAsync())
            using (var api = _projectForecastApiFactory())
            {
                // Each DTO is converted lazily as the loop reaches it, and each call is awaited
                // before the next starts, so a failing call stops the loop and the earlier actions
                // have already been sent.
                foreach (var model in updateDtos.Select(_modelConverter.Convert))
                {
                    await api.Api.BudgetForecastInvokeActionUpdateBudgetBalanceForAllLinesAsync(model);
                }
            }
        }
    }
}
