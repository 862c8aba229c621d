using System;

namespace Talbevia.Reports.Core.ResourceManagement
{
    /// <summary>
    /// Releases the runtime callable wrapper of one COM object when disposed.
    /// </summary>
    public interface IReleaseComObjectScope : IDisposable
    {
    }
}
