using System;

namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
    /// <summary>
    /// Replaces the argument being typed with its best match when the insert-best-match key is
    /// pressed, for as long as it is not disposed.
    /// </summary>
    public interface IBestMatchReplacer : IDisposable
    {
    }
}
