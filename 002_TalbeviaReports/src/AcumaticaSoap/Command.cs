namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// One step of a screen scenario: a field of a view (ObjectName) to read, set or act on. The
    /// derived types tell the server what kind of step it is.
    /// </summary>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Field))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Key))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Value))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Action))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NewRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Answer))]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Command {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string FieldName { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ObjectName { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Value { get; set; }
        
        /// <summary>
        /// Commits the row (or the record) once this step has run.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool Commit { get; set; }
    }
}
