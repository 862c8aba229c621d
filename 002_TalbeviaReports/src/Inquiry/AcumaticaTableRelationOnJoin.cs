namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A row of the JoinConditions view of the generic inquiry screen: one condition of a join
    /// (parent field, condition, child field). The properties are named after the view's fields, so
    /// the SOAP commands take their field names from them; values are sent as the screen's text.
    /// </summary>
    public class AcumaticaTableRelationOnJoin
    {
        public string OpenBrackets { get; set; }

        public string ParentField { get; set; }

        public string Condition { get; set; }

        public string ChildField { get; set; }

        public string CloseBrackets { get; set; }

        public string Operation { get; set; }
    }
}
