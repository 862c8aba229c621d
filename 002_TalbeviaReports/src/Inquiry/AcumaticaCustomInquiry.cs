namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// A row of the Designs view of the generic inquiry screen: the inquiry itself. The properties
    /// are named after the view's fields, so the SOAP commands take their field names from them;
    /// values are sent as the screen's text.
    /// </summary>
    public class AcumaticaCustomInquiry
    {
        public string SitemapParent { get; set; }

        public string ExposeViaOData { get; set; }

        public string Visible { get; set; }
    }
}
