/*
 * Handles one detail item at a time. Given the workbook and its header, it processes the item
 * asynchronously and takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionTemplateLineProcessor
    {
        Task ProcessAsync(Workbook workbook, DistributionTemplateHeader header, DistributionTemplateDetail item, CancellationToken cancellationToken);
    }
}
