namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A row of the Sortings view of the generic inquiry screen: a sorting field of the inquiry.
    /// The properties are named after the view's fields, so the SOAP commands take their field
    /// names from them; values are sent as the screen's text.
    /// </summary>
    public class AcumaticaDataFieldSorting
    {
        public string IsActive { get; set; }

        public string DataFieldName { get; set; }

        public string SortOrder { get; set; }
    }
}
