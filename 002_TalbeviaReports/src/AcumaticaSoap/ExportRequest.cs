namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// Export runs the commands on the screen for every record the filters let through (at most
    /// topCount, 0 for all) and returns the values of the Field commands, one row per record.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="Export", WrapperNamespace="http://www.acumatica.com/untyped/", IsWrapped=true)]
    public class ExportRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=0)]
        public string screenID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=1)]
        public Command[] commands;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=2)]
        public Filter[] filters;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=3)]
        public int topCount;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=4)]
        public bool includeHeaders;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.acumatica.com/untyped/", Order=5)]
        public bool breakOnError;
        
        public ExportRequest() {
        }
        
        public ExportRequest(string screenID, Command[] commands, Filter[] filters, int topCount, bool includeHeaders, bool breakOnError) {
            this.screenID = screenID;
            this.commands = commands;
            this.filters = filters;
            this.topCount = topCount;
            this.includeHeaders = includeHeaders;
            this.breakOnError = breakOnError;
        }
    }
}
