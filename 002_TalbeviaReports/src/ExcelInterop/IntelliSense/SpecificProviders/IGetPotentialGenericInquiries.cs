namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the generic inquiry names of the connection being typed against.
    /// </summary>
    public interface IGetPotentialGenericInquiries : IGetPotentialArgumentValues
    {
    }
}
