namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Import runs the commands once per row of data, the Value commands taking their values from
    /// the row's columns.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="Import", WrapperNamespace="http://www.acumatica.com/untyped/", IsWrapped=true)]
    public class ImportRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=0)]
        public string screenID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=1)]
        public Command[] commands;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=2)]
        public Filter[] filters;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=3)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfString")]
        [System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public string[][] data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=4)]
        public bool includedHeaders;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=5)]
        public bool breakOnError;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=6)]
        public bool breakOnIncorrectTarget;
    }
}
