/*
 * Contract for project forecast writeback with two entry points, one taking an arguments object
 * and one taking project and revision, each asynchronously yielding a string.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
	public interface IProjectForecastWritebackService
	{
		Task<string> WritebackProjectForecastAsync(ProjectForecastWritebackArguments arguments);
		Task<string> WritebackProjectUpdateBudget(string project, string revision);
	}
}
