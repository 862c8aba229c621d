namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// The fields of one view (Name) in a submit result; each field carries its FieldName and
    /// Value.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Container {
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public Field[] Fields { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name { get; set; }
    }
}
