/*
 * Contract for converting one budget-update writeback DTO into an API
 * UpdateBudgetBalanceForAllLines model.
 */
using Talbevia.Reports.Api.Model;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
	public interface IProjectForecastUpdateBudgetModelConverter
	{
		UpdateBudgetBalanceForAllLines Convert(ProjectForecastUpdateBudgetWritebackDto actionDto);
	}
}
