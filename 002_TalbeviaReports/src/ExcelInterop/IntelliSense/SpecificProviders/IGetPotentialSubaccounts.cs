namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the subaccount codes of the connection being typed against.
    /// </summary>
    public interface IGetPotentialSubaccounts : IGetPotentialArgumentValues
    {
    }
}
