namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A row of the Tables view of the generic inquiry screen: a table the inquiry reads, under its
    /// alias. The properties are named after the view's fields, so the SOAP commands take their
    /// field names from them; values are sent as the screen's text.
    /// </summary>
    public class AcumaticaTableJoin
    {
        public string Alias { get; set; }

        public string Name { get; set; }
    }
}
