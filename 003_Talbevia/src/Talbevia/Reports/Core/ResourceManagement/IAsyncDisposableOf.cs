using System;

namespace Talbevia.Reports.Core.ResourceManagement
{
    /// <summary>
    /// A value together with whatever keeps it alive; disposing this releases the owner.
    /// </summary>
    public interface IAsyncDisposableOf<out TValue> : IAsyncDisposable
    {
        TValue Value { get; }
    }
}
