namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Answers the dialog the view raises with Value (for example "='Yes'").
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Answer : Command {
    }
}
