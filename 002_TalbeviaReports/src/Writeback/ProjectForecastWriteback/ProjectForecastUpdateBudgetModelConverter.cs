/*
 * Builds the UpdateBudgetBalanceForAllLines action request for one project forecast; its entity
 * carries only the project and the forecast revision, each wrapped in StringValue and passed
 * through NullOr.
 */
using Talbevia.Reports.Api.Model;
using Talbevia.Reports.Util;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
    public class ProjectForecastUpdateBudgetModelConverter : IProjectForecastUpdateBudgetModelConverter
    {
        public UpdateBudgetBalanceForAllLines Convert(ProjectForecastUpdateBudgetWritebackDto actionDto)
        {
            return new UpdateBudgetBalanceForAllLines(
                new BudgetForecast
                {
                    Project = actionDto.Project.NullOr(new StringValue(actionDto.Project)),
                    Revision = actionDto.ForecastRevision.NullOr(new StringValue(actionDto.ForecastRevision))
                });
        }
    }
}
