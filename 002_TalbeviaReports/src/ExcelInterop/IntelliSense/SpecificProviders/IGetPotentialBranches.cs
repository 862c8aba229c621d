namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the branch codes of the connection being typed against.
    /// </summary>
    public interface IGetPotentialBranches : IGetPotentialArgumentValues
    {
    }
}
