using System;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.Licensing
{
    public class ModuleNotLicensedException : Exception
    {
        /// <summary>
        /// connectionUrl may be null when the server is not known.
        /// </summary>
        public ModuleNotLicensedException(string connectionUrl, string moduleName)
            : base(Resources.FeatureNotLicensed)
        {
            ConnectionUrl = connectionUrl;
            ModuleName = moduleName;
        }

        public string ConnectionUrl { get; }
        public string ModuleName { get; }
    }
}
