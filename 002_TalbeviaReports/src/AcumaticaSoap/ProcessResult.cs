namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// State of the long-running process a screen action started; Message holds the error of an
    /// aborted process.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class ProcessResult {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public ProcessStatus Status { get; set; }
        
        /// <summary>
        /// Seconds the process has been running.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int Seconds { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Message { get; set; }
    }
}
