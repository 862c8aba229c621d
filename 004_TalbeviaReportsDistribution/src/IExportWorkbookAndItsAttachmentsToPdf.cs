/*
 * Exports the chosen sheets of an Excel workbook to a target path with a password, asynchronously
 * returning a string and passing on cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IExportWorkbookAndItsAttachmentsToPdf
    {
        /// <summary>
        /// blueprintInstanceInitialNameByFinalName is keyed by each instance's final sheet name,
        /// with its initial name as the value.
        /// </summary>
        Task<string> ExportWorkbookAsync(
            Workbook workbook,
            IReadOnlyCollection<string> sheetNames,
            IReadOnlyDictionary<string, string> blueprintInstanceInitialNameByFinalName,
            string targetPath,
            string password,
            CancellationToken token);
    }
}
