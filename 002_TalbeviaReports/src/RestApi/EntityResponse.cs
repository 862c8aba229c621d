/*
 * Response shape holding the server's build version and database version strings.
 */
namespace Talbevia.Reports.RestApi
{
    internal class EntityResponse
    {
        public EntityVersion Version { get; set; }
    }

    internal class EntityVersion
    {
        public string AcumaticaBuildVersion { get; set; }

        public string DatabaseVersion { get; set; }
    }
}
