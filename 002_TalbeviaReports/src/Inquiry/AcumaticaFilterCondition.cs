namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A row of the Wheres view of the generic inquiry screen: a condition of the inquiry's where
    /// clause. The properties are named after the view's fields, so the SOAP commands take their
    /// field names from them; values are sent as the screen's text.
    /// </summary>
    public class AcumaticaFilterCondition
    {
        public string IsActive { get; set; }

        public string OpenBrackets { get; set; }

        public string DataFieldName { get; set; }

        public string Condition { get; set; }

        public string Value1 { get; set; }

        public string Value2 { get; set; }

        public string CloseBrackets { get; set; }

        public string Operation { get; set; }
    }
}
