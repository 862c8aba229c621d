namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A row of the Results view of the generic inquiry screen: a result column of the inquiry. The
    /// properties are named after the view's fields, so the SOAP commands take their field names
    /// from them; values are sent as the screen's text.
    /// </summary>
    public class AcumaticaFieldAlias
    {
        public string IsActive { get; set; }

        public string ObjectName { get; set; }

        public string Field { get; set; }

        public string SchemaField { get; set; }

        public string IsVisible { get; set; }

        public string DefaultNav { get; set; }

        public string AggregateFunction { get; set; }

        public string Caption { get; set; }
    }
}
