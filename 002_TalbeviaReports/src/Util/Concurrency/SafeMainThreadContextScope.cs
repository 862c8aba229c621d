using Talbevia.Reports.Core.ResourceManagement;

namespace Talbevia.Reports.Util.Concurrency
{
    public class SafeMainThreadContextScope : ManagedDisposableBase, ISafeMainThreadContextScope
    {
        private readonly ISetIsSafeMainThreadContext _setIsSafeMainThreadContext;
        private readonly bool _wasSafe;

        public SafeMainThreadContextScope(ISetIsSafeMainThreadContext setIsSafeMainThreadContext, IIsSafeMainThreadContext isSafeMainThreadContext)
        {
            _setIsSafeMainThreadContext = setIsSafeMainThreadContext;
            // The previous value is restored on dispose, so a nested scope does not end the outer
            // one.
            _wasSafe = isSafeMainThreadContext.Value;
            _setIsSafeMainThreadContext.Set(true);
        }

        protected override void OnDispose()
        {
            _setIsSafeMainThreadContext.Set(_wasSafe);
        }
    }
}
