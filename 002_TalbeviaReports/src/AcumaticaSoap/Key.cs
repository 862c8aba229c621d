namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Searches the view's current record by the field, usually with a reference to the value set
    /// later ("=[View.Field]").
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Key : Command {
    }
}
