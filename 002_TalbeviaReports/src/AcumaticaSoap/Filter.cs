namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// One condition on the rows Export or Import works on; conditions are joined by Operator and
    /// grouped by the bracket counts.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Filter {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Field Field { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public FilterCondition Condition { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public object Value { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public object Value2 { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int OpenBrackets { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int CloseBrackets { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public FilterOperator Operator { get; set; }
    }
}
