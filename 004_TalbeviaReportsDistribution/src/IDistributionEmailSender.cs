/*
 * Declares one async call that takes a template detail, a report path, a report display name and a
 * mail-sending option string.
 */
using System.Threading.Tasks;

namespace Talbevia.Reports.Distribution
{
    public interface IDistributionEmailSender
    {
        Task ProcessAsync(DistributionTemplateDetail templateDetail, string reportPath, string reportDisplayName, string mailSendingOption);
    }
}
