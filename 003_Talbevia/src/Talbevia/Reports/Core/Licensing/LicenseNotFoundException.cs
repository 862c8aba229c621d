using System;

namespace Talbevia.Reports.Core.Licensing
{
    /// <summary>
    /// No licence exists for the server: neither on disk nor on the licensing server.
    /// </summary>
    public class LicenseNotFoundException : Exception
    {
        public LicenseNotFoundException()
            : base("No license was found for this server.")
        {
        }
    }
}
