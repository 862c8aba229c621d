/*
 * Contract for asynchronously applying a set of project forecast budget-update writeback DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
	public interface IProjectForecastUpdateBudget
	{
		Task UpdateAsync(IEnumerable<ProjectForecastUpdateBudgetWritebackDto> updateDtos);
	}
}
