using System;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// Prepares a line's e-mail body for sending; disposing it removes the files it produced.
    /// </summary>
    public interface IDistributionEmailProcessingScope : IDisposable
    {
    }
}
