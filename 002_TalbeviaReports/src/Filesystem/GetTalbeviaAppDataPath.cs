using System;
using Talbevia.Reports.Core.Filesystem;

namespace Talbevia.Reports.Filesystem
{
    /// <summary>
    /// The Reports add-in's own folder under the user's local application data (its licences).
    /// </summary>
    public class GetTalbeviaAppDataPath : GetTalbeviaAppDataPathBase, IGetTalbeviaAppDataPath
    {
        protected override string Path => System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talbevia", "Talbevia Reports");
    }
}
