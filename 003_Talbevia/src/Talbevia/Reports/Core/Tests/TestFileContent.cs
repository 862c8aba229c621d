namespace Talbevia.Reports.Core.Tests
{
    /// <summary>
    /// Contents of files the tests make services read.
    /// </summary>
    public static class TestFileContent
    {
        /// <summary>
        /// A license file (the XML inside the zipped file): licensee "John Doe", URL
        /// https://test.talbevia.com/2021R2, signature DEADBEEF and two properties, Property1 =
        /// Value1 and Property2 = Value2. Tests assert these values.
        /// </summary>
        public const string TestLicense =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<License>\n" +
            "  <Info>\n" +
            "    <Licensee>John Doe</Licensee>\n" +
            "    <Url>https://test.talbevia.com/2021R2</Url>\n" +
            "    <Properties>\n" +
            "      <Property Key=\"Property1\">Value1</Property>\n" +
            "      <Property Key=\"Property2\">Value2</Property>\n" +
            "    </Properties>\n" +
            "  </Info>\n" +
            "  <Signature>DEADBEEF</Signature>\n" +
            "</License>\n";
    }
}
