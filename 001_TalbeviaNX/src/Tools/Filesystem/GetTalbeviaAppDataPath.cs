/*
 * Gives the base class a per-user folder under the LocalAppData environment variable; if that
 * variable is unset, Path.Combine receives null and throws.
 */
namespace Talbevia.NX.Tools.Filesystem
{
    using System;
    using System.IO;
    using Reports.Core.Filesystem;

    public class GetTalbeviaAppDataPath : GetTalbeviaAppDataPathBase, IGetTalbeviaAppDataPath
    {
        /// <summary>
        /// The trailing backslash keeps the result usable as a folder prefix.
        /// </summary>
        protected override string Path => System.IO.Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), @"Talbevia\Talbevia Tools\");
    }
}
