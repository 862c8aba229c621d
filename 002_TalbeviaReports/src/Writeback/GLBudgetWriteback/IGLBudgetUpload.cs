/*
 * Declares an asynchronous contract for uploading a GLBudget while reporting progress.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.Writeback.GLBudgetWriteback
{
	interface IGLBudgetUpload
	{
		Task UploadAsync(GLBudget budget, IReportProgress progress);
	}
}
