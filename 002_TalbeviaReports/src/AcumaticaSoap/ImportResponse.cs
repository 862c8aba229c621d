namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// One result per imported row.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ImportResponse", WrapperNamespace="http://www.acumatica.com/untyped/", IsWrapped=true)]
    public class ImportResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=0)]
        public ImportResult[] ImportResult;
    }
}
