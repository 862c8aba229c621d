namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the account class codes of the connection being typed against.
    /// </summary>
    public interface IGetPotentialAccountClasses : IGetPotentialArgumentValues
    {
    }
}
