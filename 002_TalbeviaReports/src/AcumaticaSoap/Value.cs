namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Sets the field to Value.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Value : Command {
    }
}
