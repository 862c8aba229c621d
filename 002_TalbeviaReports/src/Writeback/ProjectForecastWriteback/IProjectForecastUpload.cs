/*
 * Contract for an asynchronous project forecast upload that reports its progress.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Writeback.ProjectForecastWriteback
{
	public interface IProjectForecastUpload
	{
		Task UploadAsync(IReportProgress reportProgress);
	}
}
