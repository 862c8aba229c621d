namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Reads the field's value: Submit returns it in the container named by ObjectName.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Field : Command {
    }
}
