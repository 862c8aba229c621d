/*
 * Works on a whole Excel workbook. One async call returns attachments grouped under worksheet-name
 * keys, each group a read-only collection. The other deletes all attachments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionAttachmentsManager
    {
        Task<IReadOnlyDictionary<string, IReadOnlyCollection<DistributionAttachment>>> GetAttachmentsByWorksheetNameAsync(Workbook workbook);

        Task DeleteAllAttachmentsAsync(Workbook workbook);
    }
}
