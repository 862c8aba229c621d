namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the account codes of the connection being typed against.
    /// </summary>
    public interface IGetPotentialAccounts : IGetPotentialArgumentValues
    {
    }
}
