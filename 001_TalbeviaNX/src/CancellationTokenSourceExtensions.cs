using System;
using System.Threading;

namespace Talbevia.NX;

public static class CancellationTokenSourceExtensions
{
    /// <summary>
    /// Cancels unless the source was already disposed, so stopping twice or after disposal does not
    /// throw.
    /// </summary>
    public static void TryCancel(this CancellationTokenSource source)
    {
        try
        {
            source.Cancel();
        }
        catch (ObjectDisposedException)
        {
        }
    }
}
