namespace Talbevia.Reports.AcumaticaSoap {
    
    
    /// <summary>
    /// What Submit returns for one record: the requested fields grouped by container (view).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.acumatica.com/untyped/")]
    public class Content {
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public Container[] Containers { get; set; }
    }
}
