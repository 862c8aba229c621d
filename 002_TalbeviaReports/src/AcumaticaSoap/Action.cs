namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Presses the button named by FieldName (Save, Cancel, Delete, Release, Process...).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Action : Command {
    }
}
