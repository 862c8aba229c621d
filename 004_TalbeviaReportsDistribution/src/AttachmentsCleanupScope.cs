/*
 * Ties the deletion of a workbook's distribution attachments to the lifetime of a scope. Callers
 * may delete them explicitly, and disposing the scope deletes them again through the same manager
 * call.
 */
using System.Threading.Tasks;
using Talbevia.Reports.Core.ResourceManagement;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
	public class AttachmentsCleanupScope : ManagedAsyncDisposableBase, IAttachmentsCleanupScope
	{
		private readonly IDistributionAttachmentsManager _distributionAttachmentsManager;
		private readonly Workbook _workbook;

		public AttachmentsCleanupScope(IDistributionAttachmentsManager distributionAttachmentsManager, Workbook workbook)
		{
			_distributionAttachmentsManager = distributionAttachmentsManager;
			_workbook = workbook;
		}

		public async Task DeleteAllAttachmentsAsync()
		{
			await _distributionAttachmentsManager.DeleteAllAttachmentsAsync(_workbook);
		}

		protected override async Task OnDisposeAsync() => await DeleteAllAttachmentsAsync();
	}
}
