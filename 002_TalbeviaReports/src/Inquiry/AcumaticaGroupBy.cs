namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A row of the GroupBy view of the generic inquiry screen: a grouping field of the inquiry.
    /// The properties are named after the view's fields, so the SOAP commands take their field
    /// names from them; values are sent as the screen's text.
    /// </summary>
    public class AcumaticaGroupBy
    {
        public string IsActive { get; set; }

        public string DataFieldName { get; set; }
    }
}
