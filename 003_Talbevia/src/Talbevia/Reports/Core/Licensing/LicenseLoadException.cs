using System;

namespace Talbevia.Reports.Core.Licensing
{
    /// <summary>
    /// A licence exists but could not be downloaded or read.
    /// </summary>
    public class LicenseLoadException : Exception
    {
        public LicenseLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
