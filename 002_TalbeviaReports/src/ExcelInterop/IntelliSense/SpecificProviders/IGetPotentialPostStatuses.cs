namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the post status codes.
    /// </summary>
    public interface IGetPotentialPostStatuses : IGetPotentialArgumentValues
    {
    }
}
