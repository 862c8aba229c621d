/*
 * Socket message naming the distribution list that a scheduled run should process.
 */
namespace Talbevia.NX.Interop
{
    public class ScheduledDistributionRequest
    {
        public string? DistributionListName { get; set; }
    }
}
