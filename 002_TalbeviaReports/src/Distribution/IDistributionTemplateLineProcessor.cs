/*
 * Processes one detail line of a distribution template, with its header, against a workbook,
 * asynchronously and cancellably.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionTemplateLineProcessor
    {
        System.Threading.Tasks.Task ProcessAsync(Workbook workbook, DistributionTemplateHeader header, DistributionTemplateDetail item, CancellationToken cancellationToken);
    }
}
