namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// Settings of a distribution template that affect how it runs.
    /// </summary>
    public interface IDistributionTemplate
    {
        bool ShouldRefreshWorkbook { get; }
    }
}
