namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// The exported rows; each row holds the values in the order of the request's Field commands.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExportResponse", WrapperNamespace="http://www.acumatica.com/untyped/", IsWrapped=true)]
    public class ExportResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfString")]
        [System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public string[][] ExportResult;
    }
}
