namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A row of the Relations view of the generic inquiry screen: a join between two of the
    /// inquiry's tables. The properties are named after the view's fields, so the SOAP commands
    /// take their field names from them; values are sent as the screen's text.
    /// </summary>
    public class AcumaticaTableRelationJoin
    {
        public string IsActive { get; set; }

        public string ParentTable { get; set; }

        public string JoinType { get; set; }

        public string ChildTable { get; set; }
    }
}
