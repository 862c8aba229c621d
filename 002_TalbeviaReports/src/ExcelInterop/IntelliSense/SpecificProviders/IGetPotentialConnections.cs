namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the names of the connections loaded in the workbook.
    /// </summary>
    public interface IGetPotentialConnections : IGetPotentialArgumentValues
    {
    }
}
