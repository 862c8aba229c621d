namespace Talbevia.Reports.ExcelInterop.IntelliSense.SpecificProviders
{
    /// <summary>
    /// Suggests the columns of the inquiry named in the formula being edited.
    /// </summary>
    public interface IGetPotentialInquiryFilterColumns : IGetPotentialArgumentValues
    {
    }
}
