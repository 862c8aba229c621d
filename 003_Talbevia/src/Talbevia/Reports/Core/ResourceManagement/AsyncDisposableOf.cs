using System;
using System.Threading.Tasks;

namespace Talbevia.Reports.Core.ResourceManagement
{
    /// <summary>
    /// Hands out a value and, on disposal, disposes its owner (e.g. the lifetime scope the value was
    /// resolved from), once.
    /// </summary>
    public sealed class AsyncDisposableOf<TValue> : ManagedAsyncDisposableBase, IAsyncDisposableOf<TValue>
    {
        private readonly IAsyncDisposable _owner;

        public AsyncDisposableOf(IAsyncDisposable owner, TValue value)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            Value = value;
        }

        public TValue Value { get; }

        protected override async Task OnDisposeAsync()
        {
            await _owner.DisposeAsync();
        }
    }
}
