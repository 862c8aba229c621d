using System;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// Keeps a range published as HTML until disposed.
    /// </summary>
    public interface ITemporaryHtmlPublishScope : IDisposable
    {
    }
}
