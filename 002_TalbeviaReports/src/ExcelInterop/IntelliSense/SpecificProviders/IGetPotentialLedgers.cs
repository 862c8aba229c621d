namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the ledger codes of the connection being typed against.
    /// </summary>
    public interface IGetPotentialLedgers : IGetPotentialArgumentValues
    {
    }
}
