using System;

namespace Talbevia.Reports.Core.ResourceManagement
{
    /// <summary>
    /// A resource that can be released either way, with using or await using.
    /// </summary>
    public interface IManagedDisposable : IDisposable, IAsyncDisposable
    {
    }
}
