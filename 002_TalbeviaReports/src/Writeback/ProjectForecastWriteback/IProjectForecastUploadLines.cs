/*
 * Contract for asynchronously uploading a sequence of project forecast writeback line DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
	public interface IProjectForecastUploadLines
	{
		Task UploadAsync(IEnumerable<ProjectForecastLineWritebackDto> writebackLineDtos);
	}
}
