namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Outcome of one imported row: whether it was processed, and its error.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class ImportResult {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Processed { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Error { get; set; }
    }
}
