/*
 * Contract for turning a sequence of project forecast writeback line DTOs into API BudgetForecast
 * models.
 */
using System.Collections.Generic;
using Talbevia.Reports.Api.Model;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
	public interface IProjectForecastModelConverter
	{
		IEnumerable<BudgetForecast> Convert(IEnumerable<ProjectForecastLineWritebackDto> lines);
	}
}
