namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the financial period IDs of the connection being typed against.
    /// </summary>
    public interface IGetPotentialFinancialPeriods : IGetPotentialArgumentValues
    {
    }
}
