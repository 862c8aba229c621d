namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests nothing: the source for arguments that have no known values.
    /// </summary>
    public interface IGetZeroPotentialArgumentValues : IGetPotentialArgumentValues
    {
    }
}
