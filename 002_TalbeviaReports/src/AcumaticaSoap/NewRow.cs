namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Inserts a new row into the detail view named by ObjectName.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class NewRow : Command {
    }
}
