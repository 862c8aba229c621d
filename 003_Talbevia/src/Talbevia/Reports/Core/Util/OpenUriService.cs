using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.Core.Util
{
    [ExcludeFromCodeCoverage] // starts an external process
    public class OpenUriService : IOpenUri
    {
        public void Open(string uri)
        {
            // Only absolute http and https addresses are handed to the shell, so a crafted value
            // cannot start a local program.
            if (!Uri.TryCreate(uri, UriKind.Absolute, out var parsedUri) ||
                (parsedUri.Scheme != Uri.UriSchemeHttp && parsedUri.Scheme != Uri.UriSchemeHttps))
            {
                throw new ArgumentException($"Only absolute http and https addresses can be opened: '{uri}'.", nameof(uri));
            }

            using (Process.Start(new ProcessStartInfo(parsedUri.AbsoluteUri) { UseShellExecute = true }))
            {
            }
        }
    }
}
