namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the sort order codes.
    /// </summary>
    public interface IGetPotentialSortOrders : IGetPotentialArgumentValues
    {
    }
}
