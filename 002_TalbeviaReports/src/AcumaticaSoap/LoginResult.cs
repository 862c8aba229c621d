namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Outcome of Login; anything but ErrorCode.OK leaves the session signed out, with the reason
    /// in Message.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class LoginResult {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ErrorCode Code { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Message { get; set; }
    }
}
