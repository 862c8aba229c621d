namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the items of a cache, each turned into a value by the selector it was made with.
    /// </summary>
    public interface IGetPotentialArgumentValuesFromGenericCache<TCacheItem> : IGetPotentialArgumentValues
    {
    }
}
